namespace Library
{
	public class TField
	{
	}
}
