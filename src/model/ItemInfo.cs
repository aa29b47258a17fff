/*
 * An item template holding its index, Kind, level requirement, big image id and texts, as passed
 * to the constructor. Eqiup treats Kind 0 to 15 as equipment, the same range that Item.Eqiup
 * checks, and IsSpecialKind covers Kind 23 to 25.
 */
using System;
using javax.microedition.lcdui;

namespace model
{
	
	public sealed class ItemInfo
	{
		public short index;
		
		public sbyte Kind;
		
		public sbyte gtinh;
		
		public System.String name;
		
		public System.String detail;
		
		/// <summary>
		/// This is a signed byte, so Item.GetRequiredTier sees at most 127.
		/// </summary>
		public sbyte lvRequire;
		
		public short idBigImg;
		
		public short Extra;
		
		public bool congdon;
		
		public bool Eqiup
        {
            get
            {
                return this.Kind >= 0 && this.Kind <= 15;
            }
        }

        public bool IsSpecialKind
        {
            get
            {
                return this.Kind >= 23 && this.Kind <= 25;
            }
        }

        public ItemInfo(short index, sbyte kind, sbyte gtinh, System.String name, System.String detail, sbyte lvRequire, short idBigImg, short extra, bool congdon)
		{
			this.index = index;
			this.Kind = kind;
			this.gtinh = gtinh;
			this.name = name;
			this.detail = detail;
			this.lvRequire = lvRequire;
			this.idBigImg = idBigImg;
			this.Extra = extra;
			this.congdon = congdon;
		}
	}
}
