namespace screen
{
	public class CreateCharScr : CScreen
	{
	}
}
