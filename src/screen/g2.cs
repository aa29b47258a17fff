namespace screen
{
	public class g2
	{
	}
}
