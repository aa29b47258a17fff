using javax.microedition.lcdui;

namespace model
{
	/// <summary>
	/// One BigImage cache entry: a is the decoded image (null until it arrives), b the time in
	/// milliseconds the image was last requested from the server, c the time it was last drawn.
	/// </summary>
	public class au
	{
		public Image a;

		public long b;

		public long c;
	}
}
