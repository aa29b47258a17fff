namespace effect
{
	public class EffAuto
	{
	}
}
