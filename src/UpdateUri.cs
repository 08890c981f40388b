/*
 * Holds a shared download address, empty until some caller assigns it.
 */
namespace sekaibrowser
{
	public static class UpdateUri
	{
		public static string downloadurl = "";
	}
}
