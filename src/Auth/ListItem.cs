/*
 * Data holder for one list entry that records its creation time in milliseconds when constructed.
 */
namespace Auth
{
	using Library;

	public sealed class ListItem
	{
		public sbyte Kind;
		public string Title = "";
		public short Column;
		public short Row;
		public int Level = - 1;
		public string Caption = "";
		public ElementVector<string> Entries = new ElementVector<string>();
		public int Offset = - 1;
		public int Limit = - 1;
		public long CreatedAt;

		public ListItem(string title, sbyte kind, short column, short row, int level, string caption, ElementVector<string> entries, int offset, int limit)
		{
			Title = title;
			this.Column = column;
			this.Row = row;
			this.Level = level;
			this.Caption = caption;
			this.Entries = entries;
			this.Offset = offset;
			this.Limit = limit;
			// DateTime.Now ticks are 100-nanosecond units, so subtracting the fixed offset and
			// dividing by 10000 yields a millisecond count based on local time.
			this.CreatedAt = (System.DateTime.Now.Ticks - 0x89f7ff5f7b58000L) / 10000L;
			this.Kind = kind;
		}
	}

}
