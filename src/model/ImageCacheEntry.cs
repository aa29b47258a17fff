using javax.microedition.lcdui;

namespace model
{
	/// <summary>
	/// One BigImage cache entry: image is the decoded image (null until it arrives), requestedAt the
	/// time in milliseconds the image was last requested from the server, drawnAt the time it was
	/// last drawn.
	/// </summary>
	public class ImageCacheEntry
	{
		public Image image;

		public long requestedAt;

		public long drawnAt;
	}
}
