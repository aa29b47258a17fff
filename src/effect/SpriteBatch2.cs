using javax.microedition.lcdui;
using Library;

namespace effect
{
	/// <summary>
	/// A vertical strip of equal frames in one image: frame n is the region frameHeight * n from
	/// the top, frameWidth wide and frameHeight tall.
	/// </summary>
	public class SpriteBatch2
	{
		private Image image;

		private int frameWidth;

		private int frameHeight;

		public SpriteBatch2(Image image, int frameWidth, int frameHeight)
		{
			this.image = image;
			this.frameWidth = frameWidth;
			this.frameHeight = frameHeight;
		}

		/// <summary>
		/// Draws one frame at (x, y) with the given transform and anchor.
		/// </summary>
		public void a(int frame, int x, int y, int transform, int anchor, mGraphics g)
		{
			g.drawRegion(this.image, 0, frame * this.frameHeight, this.frameWidth, this.frameHeight, transform, x, y, anchor);
		}
	}
}
