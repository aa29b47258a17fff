namespace screen
{
	public class SecondaryScreen : CScreen
	{
	}
}
