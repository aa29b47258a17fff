/*
 * Skill template: name, max level, icon image id and its Skill entries.
 */
namespace player
{
	public sealed class SkillInfo
	{
		public sbyte id;

		public string name;

		public int lvMax;

		public int useType;

		public int isBigImg;

		public string[] detail;

		public Skill[] skillCaps;
	}
}
