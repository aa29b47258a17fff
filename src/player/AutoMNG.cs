using Library;
using screen;

namespace player
{
	/// <summary>
	/// Automatic play manager: starts and ends the auto task (currAuto), keeps the patrol
	/// positions and the pick-up list, takes the server's answers for the task, and the local
	/// chat commands that control it.
	/// </summary>
	public class AutoMNG
	{
		/// <summary>
		/// Stops automatic play (also on disconnect and exit).
		/// </summary>
		public void end()
		{
			AutoMNG.currAuto = null;
			AutoMNG.waitHoiSinh = false;
			AutoMNG.attackOnPositionChange = false;
			AutoMNG.positionXList.removeAllElements();
			AutoMNG.positionYList.removeAllElements();
			AutoMNG.currVT = 0;
			Auto.currSkillId = -1;
			GameScr.itemPickupState = 0;
			Char.myChar().bD2 = false;
		}

		/// <summary>
		/// The server code check is over: the task goes on.
		/// </summary>
		public static void notifyMa()
		{
			if (AutoMNG.currAuto != null)
			{
				AutoMNG.currAuto.waitMa = false;
			}
		}

		/// <summary>
		/// The skills were read again: the auto skill is chosen again and the next skill point
		/// may be spent.
		/// </summary>
		public static void notifyWaitSkill()
		{
			if (AutoMNG.currAuto != null)
			{
				AutoMNG.currAuto.waitSkill = false;
				AutoMNG.currAuto.SelectSkill();
			}
		}

		/// <summary>
		/// The potential points were read again: the next one may be spent.
		/// </summary>
		public static void notifyWaitTN()
		{
			if (AutoMNG.currAuto != null)
			{
				AutoMNG.currAuto.waitTN = false;
			}
		}

		/// <summary>
		/// Local chat commands, handled here instead of being sent: "auto" starts or stops
		/// automatic play with the active skill, "vt" adds the own position to the patrol list,
		/// and "xoavt" clears that list.
		/// </summary>
		public bool parseLChat(string text)
		{
			string command = text.Trim().ToLower();
			Char me = Char.myChar();
			if (command.Equals("auto"))
			{
				if (AutoMNG.currAuto != null)
				{
					this.end();
				}
				else
				{
					AutoMNG.currAuto = new Auto();
					if (me.actSkill != null)
					{
						Auto.currSkillId = me.actSkill.info.id;
					}
				}
				return true;
			}
			if (command.Equals("vt"))
			{
				AutoMNG.positionXList.addElement(me.x);
				AutoMNG.positionYList.addElement(me.y);
				AutoMNG.attackOnPositionChange = true;
				return true;
			}
			if (command.Equals("xoavt"))
			{
				AutoMNG.positionXList.removeAllElements();
				AutoMNG.positionYList.removeAllElements();
				AutoMNG.currVT = 0;
				AutoMNG.attackOnPositionChange = false;
				return true;
			}
			return false;
		}

		public static AutoMNG Instance = new AutoMNG();

		public static Auto currAuto;

		public static ElementVector<int> positionXList = new ElementVector<int>();

		public static ElementVector<int> positionYList = new ElementVector<int>();

		public static bool attackOnPositionChange;

		public static int currVT;

		public static short[] itemNhat = new short[30];

		public static bool waitHoiSinh;
	}
}
