/*
 * An Index plus a Counters array that BossEncounter reads.
 */
using System;
using Auth;

namespace model
{
	public sealed class ItemGroup2
	{
		public int Index;

		public Counters[] Items;

		public ItemGroup2()
		{
		}
	}
}
