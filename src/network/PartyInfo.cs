using model;

/// <summary>
/// The clan (gia toc) of the local character, kept in Char.af and filled by MessageHandler.3:
/// ScrollOffsetX is the clan name, j the leader, n the member count and d the level (room for
/// d * 5 + 45 members); b, c, f, g, h, i, k, m and o are the other values of the info tab, e the
/// number of unlocked avatar slots, l the notes (one line per notice received) and p the clan's
/// stored items.
/// </summary>
public class PartyInfo
{
	public string ClanName;

	public int b;

	public int c;

	public int d;

	public int e;

	public sbyte f;

	public int g;

	public int h;

	public int i;

	public string j;

	public string k;

	public string l = "";

	public string m;

	public short n;

	public int o;

	public Item[] p;

	/// <summary>
	/// Adds one notice to the notes as a new line below the earlier ones.
	/// </summary>
	public void a(string notice)
	{
		if (this.l.Length == 0)
		{
			this.l = notice;
		}
		else
		{
			this.l = this.l + "\n" + notice;
		}
	}
}
