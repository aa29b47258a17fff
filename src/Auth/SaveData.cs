/*
 * Groups boss layers, moves and indices with timing; StartedAt records the creation millisecond
 * count.
 */
namespace Auth
{
	public sealed class SaveData
	{
		public BossPart[] Layers;
		public BossMove[] Blocks;
		public short[] Indices;
		public long Elapsed;

		public long StartedAt = (System.DateTime.Now.Ticks - 0x89f7ff5f7b58000L) / 10000L;
	}

}
