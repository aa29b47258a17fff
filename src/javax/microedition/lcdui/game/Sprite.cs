namespace javax.microedition.lcdui.game
{
	/// <summary>
	/// Transform codes read by drawRegion. Codes 4, 5, 6 and 7 are quarter turns that swap width
	/// and height, and 1, 2, 4 and 7 add a horizontal flip.
	/// </summary>
	public class Sprite
	{
		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 90</summary>
		public const int TRANS_MIRROR_ROT90 = 7;

		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 270</summary>
		public const int TRANS_MIRROR_ROT270 = 4;

		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 180</summary>
		public const int TRANS_MIRROR_ROT180 = 1;

		/// <summary> Indicates that a sprite or layer is to be transformed horizontally</summary>
		public const int TRANS_MIRROR = 2;


		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 270</summary>
		public const int TRANS_ROT270 = 6;

		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 180</summary>
		public const int TRANS_ROT180 = 3;

		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 90</summary>
		public const int TRANS_ROT90 = 5;

		/// <summary> Indicates that a sprite or layer is to be transformed by Rotate(Z) 0</summary>
		public const int TRANS_NONE = 0;
	}
}
