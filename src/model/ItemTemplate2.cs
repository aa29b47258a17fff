/*
 * A plain holder of character stats: HP and MP with their maxima, experience, attributes, defence,
 * attack and speed.
 */
namespace model
{
	public sealed class ItemTemplate2
	{
		public int Hp;
		public int MaxHp;
		public int Mp;
		public int MaxMp;
		public int Exp;
		public int Str;
		public int Agi;
		public int Int;
		public int Vit;
		public int Luck;
		public int Def;
		public int Atk;
		public int Spd;
	}
}
