namespace player
{
	public class Auto
	{
	}
}
