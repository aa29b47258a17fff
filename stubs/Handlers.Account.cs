// Stand-in for the game server: the account requests of the login screen's menu that Handlers.cs
// leaves out: register with an ID card (-29/-121), forgotten password (-29/-126) and "play now"
// (-29/-122). Requests are read as network/GameService.cs writes them; answers are written as
// network/MessageHandler*.cs reads them.
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		// "play now": the temporary account made for each device's token (RMS "random")
		static readonly Dictionary<string, Account> PlayNow = new Dictionary<string, Account>();
		static int nextTmp = 1;

		static partial void RegisterAccount()
		{
			// register with an ID card: user, pass, second password, card number, place of issue; the
			// card stands for the verification (op 123)
			On(-29, -121, (s, r) =>
			{
				string user = r.U(), pass = r.U(), pass2 = r.U(), card = r.U(), place = r.U();
				if (pass2 == pass) { s.Say("Mat khau cap 2 phai khac mat khau."); return; }
				if (card.Length < 9 || !card.All(char.IsDigit)) { s.Say("So CMND khong hop le."); return; }
				bool taken = World.Accounts.ContainsKey(user.Trim());
				Register(s, user, pass, "");
				Account a;
				if (!taken && World.Accounts.TryGetValue(user.Trim(), out a)) Safe(a).Verified = true;
			});

			// forgotten password: sent to the e-mail or phone the account was registered with
			On(-29, -126, (s, r) =>
			{
				string user = r.U().Trim();
				Account a;
				if (!World.Accounts.TryGetValue(user, out a)) { s.Say("Tai khoan " + user + " khong ton tai."); return; }
				if (string.IsNullOrEmpty(a.Email)) { s.Say("Tai khoan " + a.User + " chua dang ky email hay so dien thoai, khong the lay lai mat khau."); return; }
				s.Say("Mat khau cua tai khoan " + a.User + " da duoc gui toi " + a.Email + ".");
			});

			// play now: the device's temporary "tmpusr" account (made on its first play), 118 with its
			// name and password, then on as the login does
			On(-29, -122, (s, r) =>
			{
				string token = r.U();
				Account a;
				if (!PlayNow.TryGetValue(token, out a) || !a.User.StartsWith("tmpusr"))
				{
					while (World.Accounts.ContainsKey("tmpusr" + nextTmp)) nextTmp++;
					a = new Account { User = "tmpusr" + nextTmp, Pass = Rnd.Next(100000, 1000000).ToString() };
					World.Accounts[a.User] = PlayNow[token] = a;
				}
				s.Send(new W(118).U(a.User).U(a.Pass));
				Table[Key(-29, -127)](s, new R(new W(0).U(a.User).U(a.Pass).Data));
			});
		}
	}
}
