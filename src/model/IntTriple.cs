/*
 * Holds a fixed three-element integer array, allocated once per instance.
 */
namespace model
{
	public sealed class IntTriple
	{
		public int[] Values = new int[3];
		public IntTriple()
		{
		}
	}

}
