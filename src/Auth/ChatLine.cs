namespace Auth
{
	public class ChatLine
	{
	}
}
