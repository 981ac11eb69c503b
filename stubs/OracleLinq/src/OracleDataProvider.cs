// Stand-in for the Oracle LINQ provider assembly, marked as a trial build.
[assembly: System.Reflection.AssemblyConfiguration("Trial")]

namespace Devart.Data.Oracle.Linq.Provider
{
	public class OracleDataProvider
	{
	}
}
