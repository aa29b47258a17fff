/*
 * A frame-stepping sprite that draws one cell from a vertical image strip, with the strip chosen
 * by kind. Advance moves Frame forward, at full speed for kind 0 and at half speed for kinds 1 to
 * 5. Draw then turns Frame into a source offset in that kind's strip. Advance only ever increases
 * Frame; it is a public field.
 */
using Library;
using Game3;
using model;
using Maps;
// using Device;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
// using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace screen
{
	public sealed class AnimatedSprite
	{
		public AnimatedSprite(int x, int y, int kind)
		{
			this.x = x;
			this.y = y;
			this.kind = kind;
		}

		/// <summary>
		/// Kind 0 steps Frame on every call. Kinds 1 to 5 bump tick and step Frame only on even
		/// ticks. From tick 0, the first call gives tick 1 with no step and the second gives tick 2
		/// and one step. Other kinds leave everything unchanged.
		/// </summary>
		public void Advance()
		{
			if (this.kind == 1)
			{
				this.tick++;
				if (this.tick % 2 == 0)
				{
					this.Frame += 1;
					return;
				}
			}
			else if (this.kind == 0)
			{
				this.Frame += 1;
				return;
			}
			else
			{
				if (this.kind == 2 || this.kind == 3 || this.kind == 4 || this.kind == 5)
				{
					this.tick++;
					if (this.tick % 2 == 0)
					{
						this.Frame += 1;
						return;
					}
				}
			}
		}

		/// <summary>
		/// The source y is Frame times the cell height, so kind 1 with Frame 3 reads the 20x20 cell
		/// at y 60. Frame &lt;&lt; 3 equals Frame * 8. Kinds 2 to 5 are drawn 20 right and 4 down
		/// from the stored position.
		/// </summary>
		public void Draw(mGraphics g)
		{
			if (this.kind == 0)
			{
				g.drawRegion(GameScr.bC1, 0, this.Frame * 3, 3, 3, 0, this.x, this.y, 0);
				return;
			}
			if (this.kind == 1)
			{
				g.drawRegion(GameScr.bD1, 0, this.Frame * 20, 20, 20, 0, this.x, this.y, 33);
				return;
			}
			if (this.kind == 2)
			{
				g.drawRegion(GameScr.bV_Renamed_Field, 0, this.Frame * 15, 14, 15, 0, this.x + 20, this.y + 4, 20);
				return;
			}
			if (this.kind == 3)
			{
				g.drawRegion(GameScr.bS_Renamed_Field, 0, this.Frame << 3, 8, 8, 0, this.x + 20, this.y + 4, 20);
				return;
			}
			if (this.kind == 4)
			{
				g.drawRegion(GameScr.bT_Renamed_Field, 0, this.Frame << 3, 8, 8, 0, this.x + 20, this.y + 4, 20);
				return;
			}
			if (this.kind == 5)
			{
				g.drawRegion(GameScr.bU_Renamed_Field, 0, this.Frame * 14, 14, 14, 0, this.x + 20, this.y + 4, 20);
			}
		}

		private int x;
		private int y;
		public int Frame;
		private int kind;
		private int tick;
	}
}
