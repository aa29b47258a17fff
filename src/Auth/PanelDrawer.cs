namespace Auth
{
	public class PanelDrawer
	{
	}
}
