namespace screen
{
	public class MapScr : CScreen
	{
	}
}
