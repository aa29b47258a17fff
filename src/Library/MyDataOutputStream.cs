namespace Library
{
	public class MyDataOutputStream
	{
	}
}
