using Library;

namespace screen
{
	/// <summary>
	/// One queued message of MessageBar and ScrollBanner: a is the text, b the font it is drawn
	/// with and c the number of ticks it is held before scrolling out.
	/// </summary>
	public class BannerText
	{
		public string a;

		public mFont b;

		public int c;

		/// <summary>
		/// A plain notice: yellow text held for 20 ticks, as the banners' other pickup notices are.
		/// </summary>
		public BannerText(string text) : this(text, mFont.Tahoma7Yellow, 20)
		{
		}

		public BannerText(string text, mFont font, int duration)
		{
			this.a = text;
			this.b = font;
			this.c = duration;
		}
	}
}
