namespace Auth
{
	public class BossPart
	{
	}
}
