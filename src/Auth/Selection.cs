/*
 * Enabled and visible flags plus a selected index that starts at -1.
 */
namespace Auth
{
	public sealed class Selection
	{
		public bool IsEnabled;
		public int SelectedIndex = - 1;
		public bool IsVisible;
	}

}
