/*
 * A data holder whose constructor copies the id, count, requirement, type text, note, boss id and
 * map as given.
 */
using System;
using Library;
namespace model
{
	
	
	public sealed class NvPhu
	{
		public NvPhu(sbyte id, int num, int requirement, System.String typeString, System.String note, int bossID, int map)
		{
			this.id = id;
			this.num = num;
			this.Requirement = requirement;
			this.typeString = typeString;
			this.Note = note;
			this.bossID = bossID;
			this.map = map;
		}
		
		public int id;
		
		public int num;
		
		public int Requirement;
		
		public System.String typeString;
		
		public System.String Note;
		
		public int bossID;
		
		public int map;
	}
}
