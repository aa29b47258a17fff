/*
 * A friend-list entry holding a position, text, value and active flag, plus an image id that the
 * constructor picks from type 0 to 6; any other type leaves ImageId at 0.
 */
using javax.microedition.lcdui;

namespace model
{
	public class FriendEntry
	{
		public FriendEntry(int type, int posX, int posY, string text, int value, bool isActive)
		{
			switch (type)
			{
				
				case 0: 
					this.ImageId = 647;
					break;
				
				case 1: 
					this.ImageId = 1182;
					break;
				
				case 2: 
					this.ImageId = 1181;
					break;
				
				case 3: 
					this.ImageId = 643;
					break;
				
				case 4: 
					this.ImageId = 645;
					break;
				
				case 5: 
					this.ImageId = 676;
					break;
				
				case 6: 
					this.ImageId = 1119;
					break;
				}
			this.PosX = posX;
			this.PosY = posY;
			this.Text = text;
			this.Value = value;
			this.IsActive = isActive;
		}
		public int ImageId;
		public int PosX;
		public int PosY;
		public string Text;
		public bool IsActive;
		public int Value;
		public int Extra;
	}
}
