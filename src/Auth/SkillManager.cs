using Library;
using player;

namespace Auth
{
	/// <summary>
	/// Every skill level read from the skill table, by its global id. The server names skills by
	/// that id, and a(id) gives back the loaded Skill, or null for an id the table did not hold.
	/// </summary>
	public class SkillManager
	{
		private static KeyedTable<short, Skill> skills = new KeyedTable<short, Skill>();

		/// <summary>
		/// A skill loaded again under the same id replaces the earlier one.
		/// </summary>
		public static void setInfoSkill(Skill skill)
		{
			skills.put(skill.id, skill);
		}

		public static Skill a(short id)
		{
			return skills.get(id);
		}
	}
}
