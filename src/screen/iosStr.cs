/// <summary>
/// Text lookup kept from the port for other platforms. CString already holds the texts of the
/// chosen language, so a text is returned as it is.
/// </summary>
public class iosStr
{
	public static iosStr Instance = new iosStr();

	public string getString(string text)
	{
		return text;
	}
}
