// Stand-in for the LINQ provider's designer assembly: the slot where the IDE package keeps its
// build handler.
namespace Devart.Data.Linq.Provider
{
	public class DataProvider
	{
		public static object Designer { get; set; }
	}
}
