/*
 * Simple record holding an integer id, a name and a text string.
 */
namespace Auth
{
	public sealed class TextRecord
	{
		public int Id;
		public string Name;
		public string Text;
	}

}
