namespace screen
{
	public class BannerText
	{
	}
}
