namespace player
{
	public class AutoMNG
	{
	}
}
