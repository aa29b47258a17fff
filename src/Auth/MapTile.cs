namespace Auth
{
	public class MapTile
	{
	}
}
