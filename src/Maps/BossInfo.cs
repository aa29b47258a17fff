/*
 * Holds one boss record's codes, index, hpmax, name, images, parts, moves and frame tables in
 * public fields that callers fill in.
 */
using System;
using javax.microedition.lcdui;

namespace Maps
{
	public sealed class BossInfo
	{
		public sbyte ActionType;

		public sbyte AiMode;

		public sbyte Tier;

		public sbyte Flags;

		public short index;

		public int hpmax;

		public string name;

		public Image[] Images;

		public Auth.BossPart[] Parts;

		public Auth.BossMove[] Moves;

		public sbyte[] Frames;

		public sbyte[][] FrameSequences;

		/// <summary>
		/// Sets nothing, so the arrays and name stay null until they are assigned.
		/// </summary>
		public BossInfo()
		{
		}
	}
}
