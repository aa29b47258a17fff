namespace Auth
{
	/// <summary>
	/// Anchor values for drawImage, drawRegion and BigImage.Draw, each one of the lcdui sums that
	/// Graphics switches on, and the per-BgType background tables that
	/// CCanvas.SetBackgroundType reads.
	/// </summary>
	public class AnchorFlags
	{
		/// <summary>TOP | HCENTER.</summary>
		public static int a = 17;

		/// <summary>TOP | LEFT.</summary>
		public static int b = 20;

		/// <summary>TOP | RIGHT.</summary>
		public static int c = 24;

		/// <summary>BOTTOM | HCENTER: a boss stands on the point it is drawn at.</summary>
		public static int d = 33;

		/// <summary>BOTTOM | LEFT.</summary>
		public static int e = 36;

		/// <summary>BOTTOM | RIGHT.</summary>
		public static int f = 40;

		/// <summary>VCENTER | HCENTER.</summary>
		public static int g = 3;

		/// <summary>
		/// i[BgType][layer] is the index into CCanvas.backgroundImages[layer] (the file
		/// /bgr/bg{layer}{index}.png), or -1 when that background has no image on the layer. Each
		/// background uses the images numbered like itself, on the layers that loadImage loads for
		/// that number.
		/// </summary>
		public static int[][] i = new int[][]
		{
			new int[] { 0, 0, 0, 0 },
			new int[] { 1, 1, 1, 1 },
			new int[] { 2, 2, 2, 2 },
			new int[] { 3, 3, 3, 3 },
			new int[] { 4, -1, -1, 4 },
			new int[] { 5, 5, 5, 5 },
			new int[] { 6, 6, 6, -1 },
			new int[] { 7, 7, -1, 7 },
			new int[] { 8, 8, 8, 8 },
			new int[] { 9, -1, -1, 9 },
			new int[] { 10, -1, -1, -1 },
			new int[] { 11, -1, -1, -1 },
			new int[] { -1, -1, -1, -1 },
			new int[] { 13, 13, -1, -1 },
			new int[] { 14, 14, 14, -1 },
			new int[] { 15, 15, -1, -1 },
			new int[] { 16, 16, 16, -1 }
		};

		/// <summary>
		/// j[BgType] is the sky colour filled behind the background layers (0xRRGGBB): daylight
		/// blues for the outdoor types 0 to 6, darker tones for 7 to 16, which fill the whole
		/// screen with it.
		/// </summary>
		public static int[] j = new int[]
		{
			0x6EC7F5,
			0x6EC7F5,
			0x9AD9F7,
			0x78C4EE,
			0x86CDEF,
			0xF2C98A,
			0x5DA9D8,
			0x3B6E96,
			0x101820,
			0x2E4B6B,
			0x1C2A3C,
			0x24344A,
			0x24344A,
			0x4A6E8E,
			0x0B0F1A,
			0x4A6E8E,
			0x0B0F1A
		};
	}
}
