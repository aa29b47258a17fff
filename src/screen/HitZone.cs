/*
 * A point in map coordinates with tag fields. IsInZone checks it against GameScr's camera view and
 * a single shared Boss.
 */
using System;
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

	public sealed class HitZone
	{
		public HitZone(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// The test is inclusive on every edge and allows 30 pixels below the bottom of the view.
		/// It is false whenever the shared Boss exists and is in state 8.
		/// </summary>
		public bool IsInZone()
		{
			return this.X >= GameScr.CameraX && this.X <= GameScr.CameraX + GameScr.ScreenWidth && this.Y >= GameScr.CameraY && this.Y <= GameScr.CameraY + GameScr.ScreenHeight + 30 && (HitZone.Boss == null || HitZone.Boss.state != 8);
		}

		public int X;
		public int Y;
		public int Extent;
		public sbyte Category;
		public int Index;
		public static Boss Boss;
	}
}
