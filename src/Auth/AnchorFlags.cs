namespace Auth
{
	public class AnchorFlags
	{
	}
}
