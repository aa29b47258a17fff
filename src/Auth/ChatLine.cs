namespace Auth
{
	/// <summary>
	/// One row of the request list that MessageHandler.2 puts into GameScr.Entries: b is the
	/// sender's name, a the number shown beside it and c the text. The strings start null.
	/// </summary>
	public class ChatLine
	{
		public int a;

		public string b;

		public string c;
	}
}
