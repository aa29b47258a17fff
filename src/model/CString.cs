namespace model
{
	public class CString
	{
	}
}
