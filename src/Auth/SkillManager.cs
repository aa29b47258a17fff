namespace Auth
{
	public class SkillManager
	{
	}
}
