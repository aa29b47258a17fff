/*
 * Tracks a buff's current and maximum value; the constructor also copies the maximum into Initial
 * and clears Done.
 */
using Library;

namespace model
{
	public sealed class BuffInfo
	{
		public int Current;
		public int Max;
		public int Initial;
		public bool Done;
		public int Step = 3;
		
		public BuffInfo(int current, int max)
		{
			this.Current = current;
			this.Max = (this.Initial = max);
			this.Done = false;
		}
	}
}
