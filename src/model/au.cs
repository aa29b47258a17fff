namespace model
{
	public class au
	{
	}
}
