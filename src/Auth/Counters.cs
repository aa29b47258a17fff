/*
 * Plain holder for three integer counters, each defaulting to zero.
 */
namespace Auth
{
	public sealed class Counters
	{
		public int Primary;

		public int Secondary;

		public int Tertiary;
	}

}
