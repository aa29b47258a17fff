namespace effect
{
	public class SpriteBatch2
	{
	}
}
