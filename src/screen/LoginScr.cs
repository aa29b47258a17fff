namespace screen
{
	public class LoginScr : CScreen
	{
	}
}
