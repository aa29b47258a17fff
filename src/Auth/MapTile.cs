using System;
using javax.microedition.lcdui;
using Library;
using Maps;

namespace Auth
{
	/// <summary>
	/// An extra image placed on a map tile by the server: ScrollOffsetX is the id of the image
	/// that the same message stored in TileMap.ImageCache, and the tile column and row give where
	/// it is drawn.
	/// </summary>
	public class MapTile
	{
		public int TileImageId;

		private int tileX;

		private int tileY;

		public MapTile(int tileX, int tileY)
		{
			this.tileX = tileX;
			this.tileY = tileY;
		}

		/// <summary>
		/// Draws in world space, top-left on the tile. An image id not in the cache draws nothing.
		/// </summary>
		public void a(mGraphics g)
		{
			Image image = TileMap.ImageCache.get(Convert.ToString(this.TileImageId));
			g.drawImage(image, this.tileX * TileMap.TileSize, this.tileY * TileMap.TileSize, 20);
		}
	}
}
