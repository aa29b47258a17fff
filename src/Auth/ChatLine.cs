namespace Auth
{
	/// <summary>
	/// One row of the request list that MessageHandler.2 puts into GameScr.Entries: name is the
	/// sender's name, number the number shown beside it and text the text. The strings start null.
	/// </summary>
	public class ChatLine
	{
		public int number;

		public string name;

		public string text;
	}
}
