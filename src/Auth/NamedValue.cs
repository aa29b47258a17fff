/*
 * Pairs an integer code with a text label, both unset initially.
 */
namespace Auth
{
	public sealed class NamedValue
	{
		public int Code;
		public string Label;
	}

}
