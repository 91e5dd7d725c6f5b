/*
 * Declares an empty class with a parameterless constructor that does nothing.
 */
namespace AssemblyCSharp
{
	public class UniFileBrowserCS
	{
		public UniFileBrowserCS ()
		{
		}
	}
}
