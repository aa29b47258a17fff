/*
 * A member entry with an image id taken from type 0 to 6 (the same table as FriendEntry) and an
 * optional link to a live Char. Entries live in GameScr.BagItems; RefreshCharacters relinks every
 * entry other than the player's own through GameScr.GetCharById, and ClearCharacter drops the link
 * for one charId.
 */
using System;
using Library;
using Game3;
using player;
using Char = player.Char;
using screen;

namespace model
{
	
	
	public sealed class PartyMember
	{
		/// <summary>
		/// This constructor leaves CharId at 0 and Character null.
		/// </summary>
		public PartyMember(sbyte type, int level, System.String name, int extra)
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
			this.Name = name;
			this.Level = level;
			this.Extra = extra;
		}
		
		
		public PartyMember(int charId, sbyte type, System.String name, bool isNew)
		{
			this.CharId = charId;
			this.IsNew = isNew;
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
			this.Name = name;
			// The player's own entry is bound to Char.myChar(), and every other id goes through
			// GameScr.GetCharById, which RefreshCharacters repeats later.
			if (charId == Char.myChar().playerId)
			{
				this.Character = Char.myChar();
			}
			else
			{
				this.Character = GameScr.GetCharById(charId);
			}
		}
		
		
		public static void  RefreshCharacters()
		{
			for (int h = 0; h < GameScr.BagItems.size(); h++)
			{
				PartyMember i;
				if ((i = GameScr.BagItems.elementAt(h)).CharId != Char.myChar().playerId)
				{
					i.Character = GameScr.GetCharById(i.CharId);
				}
			}
		}
		
		public static void  ClearCharacter(int charId)
		{
			for (int h = 0; h < GameScr.BagItems.size(); h++)
			{
				PartyMember i;
				// The loop stops at the first match, so if an id appears twice only its first
				// entry is cleared.
				if ((i = GameScr.BagItems.elementAt(h)).CharId == charId)
				{
					i.Character = null;
					return ;
				}
			}
		}
		
		public int CharId;
		public int Level;
		public short ImageId;
		public string Name;
		public bool IsNew;
		public Char Character;
		public int Extra;
	}
}
