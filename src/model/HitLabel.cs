/*
 * Pairs a hit count with a HitValue, whose label has "#" replaced by the count. BuildRangeText
 * appends a range ending at Hits, with a span chosen by the value's index; for index 16 and Hits
 * 10 it adds " (8-10)", and unlisted indices get the plain text.
 */
using System;
using Library;
using screen;

namespace model
{
	public sealed class HitLabel
	{
		public int Hits;

		public sbyte Kind;

		public HitValue Value;

		public HitLabel()
		{
		}

		public HitLabel(sbyte valueIndex, short hits)
		{
			this.Hits = hits;
			// valueIndex must be a valid index into GameScr.hitValues.
			this.Value = GameScr.hitValues[valueIndex];
		}

		public string Describe()
		{
			return NinjaUtil.ReplaceAll(this.Value.Label, "#", Convert.ToString(this.Hits));
		}

		public string BuildRangeText()
		{
			string text = NinjaUtil.ReplaceAll(this.Value.Label, "#", Convert.ToString(this.Hits));
			int span;
			switch (this.Value.index)
			{
				case 0:
				case 1:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					span = 50;
					break;
				case 6:
				case 7:
				case 8:
				case 9:
				case 19:
					span = 10;
					break;
				case 2:
				case 3:
				case 4:
				case 5:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 17:
				case 18:
				case 20:
					span = 5;
					break;
				case 16:
					span = 3;
					break;
				default:
					return text;
			}
			int low = this.Hits - span + 1;
			return string.Concat(new object[]
			{
				text,
				" (",
				low,
				"-",
				this.Hits,
				")"
			});
		}
	}
}
