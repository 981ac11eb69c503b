// Stand-in for the provider's common base assembly: the command base class and the data link
// component that design-time code names.
using System.ComponentModel;
using System.Data.Common;

namespace Devart.Data
{
	public abstract class DbCommandBase : DbCommand
	{
	}

	public class DataLink : Component
	{
	}
}
