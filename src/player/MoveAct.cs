namespace player
{
	public class MoveAct
	{
	}
}
