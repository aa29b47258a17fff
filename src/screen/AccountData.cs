namespace screen
{
	public class AccountData : CScreen
	{
	}
}
