/*
 * A plain holder pairing an index with a label and an amount.
 */
namespace model
{
	public sealed class HitValue
	{
		public int index;
		
		public string Label;
		
		public int Amount;
	}
}
