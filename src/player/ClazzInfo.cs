namespace player
{
	/// <summary>
	/// One character class from the skill table: clazzId is its position in GameScr.clazzInfos,
	/// clazz its name and skills the class's skills.
	/// </summary>
	public class ClazzInfo
	{
		public int clazzId;

		public string clazz;

		public SkillInfo[] skills;
	}
}
