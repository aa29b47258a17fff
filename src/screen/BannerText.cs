using Library;

namespace screen
{
	/// <summary>
	/// One queued message of MessageBar and ScrollBanner: text is drawn with font and held for
	/// holdTicks ticks before scrolling out.
	/// </summary>
	public class BannerText
	{
		public string text;

		public mFont font;

		public int holdTicks;

		/// <summary>
		/// A plain notice: yellow text held for 20 ticks, as the banners' other pickup notices are.
		/// </summary>
		public BannerText(string text) : this(text, mFont.Tahoma7Yellow, 20)
		{
		}

		public BannerText(string text, mFont font, int duration)
		{
			this.text = text;
			this.font = font;
			this.holdTicks = duration;
		}
	}
}
