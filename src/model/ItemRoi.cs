/*
 * Position and movement data for a dropped item, with its template fetched through
 * ItemManager.Find.
 */
using screen;

namespace model
{
	public sealed class ItemRoi
	{
		public ItemRoi(short id, short templateId, int fromX, int startY, int targetX, int targetY)
		{
			this.id = id;
			this.info = ItemManager.Find(templateId);
			this.x = targetX;
			this.y = startY;
			this.StartX = targetX;
			this.StartY = targetY;
			// The x step is a quarter of the distance, so moving from x 100 to 140 gives 10 per
			// step; StartX and StartY hold the target.
			this.addX = targetX - fromX >> 2;
			this.addY = 5;
			this.isNhat = false;
		}
		
		public ItemRoi(short id, short templateId, int x, int y)
		{
			this.id = id;
			this.info = ItemManager.Find(templateId);
			this.x = this.StartX = x;
			this.y = this.StartY = y;
			this.state = 1;
			this.isNhat = false;
		}
		
		public void  SetTarget(int targetX, int targetY)
		{
			this.StartX = targetX;
			this.StartY = targetY;
			this.addX = targetX - this.x >> 2;
			// Shifting rounds negative distances down, for example -6 >> 2 is -2.
			this.addY = targetY - this.y >> 2;
			this.state = 2;
		}
		
		public int x;
		
		public int y;
		
		public int StartX;
		
		public int StartY;
		
		public int addX;
		
		public int addY;
		
		public int id;
		
		public ItemInfo info;
		
		public sbyte state;
		
		public bool isNhat;
	}
}
