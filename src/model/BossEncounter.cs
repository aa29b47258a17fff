/*
 * Links a Boss, a character and a group; the character id is read from Group.Items at Index.
 */
using System;
using Maps;
using player;
using model;

namespace model
{
	public sealed class BossEncounter
	{
		public int Index;

		public Boss Boss;

		public player.Char Character;

		public ItemGroup2 Group;

		public bool IsActive;

		public int GetCharacterId()
		{
			return this.Group.Items[this.Index].Tertiary;
		}
	}
}
