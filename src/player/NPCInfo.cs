/*
 * Describes one NPC kind: id, display name and body-part set indexes.
 */
namespace player
{
	public sealed class NPCInfo
	{
		public int id;

		public string name;

		public int BodySetId;

		public int HeadSetId;

		public int LegSetId;

		public string[][] controlString;
	}
}
