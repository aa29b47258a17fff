namespace Auth
{
	public class BossMove
	{
	}
}
