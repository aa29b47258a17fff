namespace player
{
	public class ClazzInfo
	{
	}
}
