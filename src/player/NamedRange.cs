namespace player
{
	public class NamedRange
	{
	}
}
