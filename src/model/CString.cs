/*
 * Holds every piece of text the client shows, in Vietnamese or English, as public static fields
 * that the rest of the program reads directly. init() fills each field by calling Lang, which
 * returns one of its two arguments depending on isLanguage. Some texts carry a "#" placeholder
 * that getString fills at display time. Other texts are sentence pieces with leading or trailing
 * spaces, meant to be joined with names or numbers. The fields stay null until init() has run
 * once, and each later run rebuilds them all for the current language.
 */
using Library;

namespace model
{
	/// <summary>
	/// The client's text table. isLanguage picks the language (0 Vietnamese, 1 English) and
	/// init() fills every text for it, so init() runs again after the language changes.
	/// </summary>
	public class CString
	{
		/// <summary>
		/// Lang reads this only while init() runs, so assigning it changes nothing until init() is
		/// called again. A value of 0 gives Vietnamese; 1, and also any other value such as 2 or
		/// -1, gives English.
		/// </summary>
		public static int isLanguage;

		/// <summary>
		/// These names skip Lang, so each language is always listed in its own language whatever
		/// isLanguage holds. The order matches Lang: index 0 is the Vietnamese choice and index 1
		/// the English one.
		/// </summary>
		public static string[] languages = new string[] { "Tiếng Việt", "English" };

		/// <summary>
		/// All of these are null until the first init() call. Code that reads them earlier gets
		/// null, not an empty string.
		/// </summary>
		public static string SELECT, BACK, newLanguage, CHOOSE, HELP, LOAD_CAPTION, NOT_USE_KHI, ATTACK_SUI;
		public static string ChooseText, BuyText, ViewText, ExecuteText, RemoveText, CraftText, TakeOutText, EmptySlotText, StoreText, RemovePickupText, AddPickupText;
		public static string RequiredLevelText, ImpactText, ManaCostText, RangeText, CooldownText, SecondsText;
		public static string AccountText, PasswordText, EmailText, PhoneText, Password2Text, IdCardText, IssuePlaceText, FullNameText, IssueDateText;
		public static string LoginText, RegisterText, ForgotPasswordText, EmptyLoginText, MissingFieldText, ChooseServerText, PlayNowText, RegisterEmailText, RegisterPhoneText, RegisterCardText;
		public static string CreateText, CreateCharText, HairText, ScreenSizeText, SoundText, LowGraphicsText, OnText, OffText, ScreenSizeNoticeText, VerifyText, VerifyAccountText;
		/// <summary>
		/// These fields are filled inside init() in the same way as the descriptive ones. The text
		/// each one holds can only be learned from its assignment there, so look up the assignment
		/// before reusing a field.
		/// </summary>
		public static string b, c, d, e, f, g, h, i, t, u, v, w, x, zone, ldo, leo, lif, ayytema, as_Renamed, in_Renamed, is_Renamed;
		public static string D, E, I, J, K, L, M, N, O, P, Q, R, S, T, U, W, X, Y, Z;
		public static string aY, aa, ab, ac, ad, ae, ag, ah, ai, aj, al, am, an, ao, ap, aq, ar, at, au;
		public static string bA, bB, bC, bF, bG, bH, bI, bJ, bK, bL, bM, bN, bO, bP, bQ, bR, bW, bX, bY, bZ;
		public static string bb, bc, bd, be, bf, bg, bh, bi, bj, bk, bl, bp, bq, br, bs, bt, bu, bv, bw, bx, by, bz;
		public static string cO, cP, cQ, cR, cS, cT, cU, cV, cW, cX, cY, cZ, ca, cb, cc, cd, ce, cf;
		public static string dA, dC, dD, dE, dF, dG, dH, dL, dR, dS, dT, dU, dW, dX, dY, dZ;
		public static string da, db, dc, dd, de, df, dg, dh, di, dj, dk, dl, dm, dn, dp, dq, dr, du, dv, dw, dx, dy, dz;
		public static string eC, eD, eH, eI, eJ, eK, eL, eM, eN, eP, eQ, eR, eS, eT, eU, eZ;
		public static string ea, eb, ec, ed, ee, ef, eg, eh, ei, ej, ek, el, eq, er, es, et, ev, ew, ex, ey;
		public static string fA, fB, fF, fM, fN, fO, fP, fQ, fR, fS, fT, fU, fZ;
		public static string fa, fb, fc, fd, fe, ff, fg, fh, fi, fj, fk, fl, fm, fo, fp, fq, fr, fs, ft, fu, fv, fx, fy, fz;
		public static string gB, gG, gH, gI, gJ, gK, gL, gM, gN, gO, gR, gV, gW, gZ;
		public static string ga, gb, gc, gd, ge, gf, gg, gh, gi, gj, gq, gs, gt, gu, gv, gw, gx;
		public static string hA, hD, hE, hF, hG, hI, hJ, hL, hM, hN, hQ, hU, hV, hZ;
		public static string hd, he, hf, hg, hh, hi, hj, hk, hl, hn, ho, hp, hq, hr, hs, ht, hu, hv, hw, hx, hy, hz;
		public static string iB, ia, ib, id, ie, ig, ih, ii, ij, ik, il, im, io, ip, iq, ir, iu;

		/// <summary>
		/// Each init() run assigns a new array to every one of these fields. A caller that stored a
		/// reference to an older array keeps the older language's texts, while reading the field
		/// again gives the current ones. Index order is fixed by the initializers in init().
		/// </summary>
		public static string[] aZ, bU, cA, cB, cC, cD, cE, cE2, cF, cG, cH, cI, cJ, cK, cL, cM, cN;
		public static string[] ck, cl, cm, cn, co, cp, cq, cr, cs, ct, cu, cv, cw, cx, cy, cz;
		public static string[] dB, dI, dJ, dK, dM, dN, dQ, dV, ds, eG, eO, fC, fD, fI, fJ, fK, fL, fV, fX, fY, fw;
		public static string[] gA, gC, gD, gE, gF, gk, gl, gm, gn, go, gp, gr, gy, gz, hH, hK, hT, hm, ic, it, school;
		/// <summary>
		/// These are arrays of rows, and the rows can differ in length. In eE most rows have one
		/// entry and some have two. Rows 16 to 23 always have two entries, the second an empty
		/// string, so code that reads row[1] for those slots never goes out of range. In hS every
		/// row has two lines. In fH row 3 has four entries, while the other rows have one.
		/// </summary>
		public static string[][] eE, fH, hS;

		/// <summary>The text for the chosen language: vi for 0, en for any other index.</summary>
		private static string Lang(string vi, string en)
		{
			// Only the exact value 0 picks vi. For example, isLanguage = 1 returns en, and
			// isLanguage = 5 also returns en.
			return isLanguage == 0 ? vi : en;
		}

		/// <summary>Fills a message's "#" placeholder with arg.</summary>
		public static string getString(string format, string arg)
		{
			// The replacement is done by NinjaUtil.ReplaceAll with "#" as the pattern. For
			// example, with English chosen, getString(dm, "7") gives "Current level: 7", and
			// getString(hQ, name) puts the name at the front of the war invitation.
			return NinjaUtil.ReplaceAll(format, "#", arg);
		}

		/// <summary>
		/// Every field is reassigned in turn, so one call switches all texts to the language in
		/// isLanguage. Order matters only where a field copies another one (hk and hl below) or
		/// where the local bag text is shared.
		/// </summary>
		public static void init()
		{
			// Language screen and menus.
			SELECT = Lang("Chọn", "Select");
			// BACK reads "Exit" here, while cO further down is the "Back" text.
			BACK = Lang("Thoát", "Exit");
			newLanguage = Lang("Chọn ngôn ngữ", "Choose language");
			CHOOSE = Lang("Chọn", "Select");
			HELP = Lang("Trợ giúp", "Help");
			// LOAD_CAPTION is given the "Delete" text, the same wording that S gets further down.
			LOAD_CAPTION = Lang("Xóa", "Delete");
			// hk and hl must be set before the two copies below. Otherwise NOT_USE_KHI and
			// ATTACK_SUI would copy null on the first run, or the previous language's text on
			// later runs.
			hk = Lang("Cài đặt", "Settings");
			hl = Lang("Nạp tiền", "Top up");
			// This copies the current string reference. Strings are immutable, so reassigning hk
			// later does not change NOT_USE_KHI until init() runs again.
			NOT_USE_KHI = hk;
			ATTACK_SUI = hl;

			// Soft keys of the panels.
			ChooseText = Lang("Chọn", "Select");
			BuyText = Lang("Mua", "Buy");
			ViewText = Lang("Xem", "View");
			ExecuteText = Lang("Thực hiện", "Start");
			RemoveText = Lang("Bỏ ra", "Remove");
			// CraftText holds the "Sell" wording in both languages, even though its name says
			// otherwise. Use the text, not the name, when picking it for a key.
			CraftText = Lang("Bán", "Sell");
			TakeOutText = Lang("Lấy ra", "Take out");
			EmptySlotText = Lang("Ô trống", "Empty slot");
			StoreText = Lang("Cất vào", "Store");
			// RemovePickupText and AddPickupText are the pair of soft keys for taking an item out
			// of, or adding it to, the pick-up list.
			RemovePickupText = Lang("Bỏ nhặt", "Don't pick");
			AddPickupText = Lang("Thêm nhặt", "Pick up");

			// Skill details.
			RequiredLevelText = Lang("Yêu cầu cấp", "Required level");
			ImpactText = Lang("Tác dụng", "Effect");
			ManaCostText = Lang("MP dùng", "MP cost");
			RangeText = Lang("Phạm vi", "Range");
			CooldownText = Lang("Hồi chiêu", "Cooldown");
			// SecondsText and eT further down hold the same unit text in separate fields.
			SecondsText = Lang("giây", "sec");
			dY = Lang("Kỹ năng", "Skills");
			// dJ is indexed by skill kind: 0 passive, 1 attack, 2 support, 3 self buff, 4 revive.
			// It has five entries, so an index of 5 or more throws.
			dJ = new string[] { Lang("Bị động", "Passive"), Lang("Tấn công", "Attack"), Lang("Hỗ trợ", "Support"), Lang("Buff bản thân", "Self buff"), Lang("Hồi sinh", "Revive") };
			ldo = Lang("Cấp tối đa", "Max level");
			// dm and dn keep a "#" for getString to fill with the level number. dp is the whole
			// line shown instead once the maximum is reached.
			dm = Lang("Cấp hiện tại: #", "Current level: #");
			dn = Lang("Cấp kế tiếp: #", "Next level: #");
			dp = Lang("Đã đạt cấp tối đa", "Max level reached");

			// Common commands.
			D = Lang("Đóng", "Close");
			E = Lang("Xem", "View");
			T = Lang("Chọn", "Select");
			ap = Lang("Mua", "Buy");
			aq = Lang("Mua nhiều", "Buy several");
			// ae and bf share the same Vietnamese word, but in English ae reads "Accept" and bf
			// reads "OK".
			ae = Lang("Đồng ý", "Accept");
			ar = Lang("Hủy", "Cancel");
			au = Lang("OK", "OK");
			bf = Lang("Đồng ý", "OK");
			bg = Lang("Bỏ qua", "Ignore");
			bs = Lang("Chọn", "Select");
			// as_Renamed holds the same text as BACK, set through its own Lang call.
			as_Renamed = Lang("Thoát", "Exit");
			bI = Lang("Đóng", "Close");
			ag = Lang("Bỏ ra", "Remove");
			v = Lang("Menu", "Menu");
			aa = Lang("Sắp xếp", "Sort");
			ab = Lang("Tách", "Split");
			ac = Lang("Vứt bỏ", "Drop");
			Z = Lang("Sử dụng", "Use");
			cO = Lang("Trở về", "Back");
			aj = Lang("Giao dịch", "Trade");
			cV = Lang("Cộng điểm", "Add points");
			bZ = Lang("Thực hiện", "Start");
			al = Lang("Bán", "Sell");
			am = Lang("Bán hết", "Sell all");
			an = Lang("Bán số lượng", "Sell amount");
			bb = Lang("Cộng 1 điểm", "Add 1 point");
			bc = Lang("Cộng nhiều điểm", "Add points");
			bv = Lang("Kỹ năng", "Skill");
			ce = Lang("Nhiệm vụ", "Quest");
			bh = Lang("Danh sách", "List");
			gb = Lang("Rời nhóm", "Leave party");
			gc = Lang("Quản lý", "Manage");
			gd = Lang("Khóa nhóm", "Lock party");
			ge = Lang("Mở khóa nhóm", "Unlock party");
			at = Lang("Chat", "Chat");
			S = Lang("Xóa", "Delete");
			O = Lang("Mở link", "Open link");
			P = Lang("Nạp thẻ", "Top up");
			U = Lang("Mở", "Open");
			Y = Lang("Tiếp", "Next");
			// W and X label the two top-up methods, card and SMS. P above is a separate "Top up"
			// label.
			W = Lang("Nạp thẻ", "Card");
			X = Lang("Nạp SMS", "SMS");
			bt = Lang("Bỏ chọn", "Deselect");
			i = Lang("Làm mới", "Refresh");
			h = Lang("Xếp hạng", "Ranking");
			f = Lang("Gửi", "Send");
			e = Lang("Mã quà tặng", "Gift code");
			x = Lang("Dịch chuyển tới", "Teleport to");
			gu = Lang("Mời vào nhóm", "Invite to party");
			R = Lang("Cài đặt", "Settings");
			ey = Lang("Tháo ra", "Take off");
			// ai and ah name the two directions of moving xu in and out of storage. eK and eM hold
			// the matching failure messages.
			ai = Lang("Gửi xu", "Put in xu");
			ah = Lang("Rút xu", "Take out xu");
			bJ = Lang("Thưởng", "Bonus");
			// hm has two choices: index 0 binds the skill to keys 1-5 and index 1 puts it on the
			// skill bar.
			hm = new string[] { Lang("Gán phím 1-5", "Put on keys 1-5"), Lang("Gán thanh kỹ năng", "Put on skill bar") };
			// fY has four entries: index 0 is the title and indices 1 to 3 are the revive choices.
			fY = new string[] { Lang("Hồi sinh", "Revive"), Lang("Hồi sinh tại chỗ", "Revive here"), Lang("Về làng", "Go to town"), Lang("Chờ hồi sinh", "Wait for help") };

			// Dialogs and messages from the canvas.
			t = Lang("Vui lòng chờ...", "Please wait...");
			iB = Lang("Tài khoản đang được kiểm duyệt", "This account is under review");
			bW = Lang("Bạn chưa đủ điều kiện", "You do not meet the requirement");
			bX = Lang("Chức năng chưa mở", "Not available yet");
			hn = Lang("Hãy chọn vật phẩm trước", "Choose an item first");
			hp = Lang("Không đủ tiền", "Not enough money");
			ho = Lang("Gửi tin nhắn để nạp tiền", "Send a message to top up");
			hq = Lang("Mở trang web để nạp tiền", "Open the web page to top up");
			hr = Lang("Số xu không hợp lệ", "Invalid xu amount");
			hs = Lang("Số lượng không hợp lệ", "Invalid quantity");
			// gR asks for a 6-digit code. gL, gM, gN and gO are the separate messages for a code
			// that is too short, not all digits, too small, or otherwise invalid.
			gR = Lang("Nhập mã bảo vệ (6 số)", "Enter security code (6 digits)");
			gL = Lang("Mã phải có ít nhất 6 chữ số", "Code needs at least 6 digits");
			gM = Lang("Mã chỉ gồm chữ số", "Code must be digits only");
			gN = Lang("Mã quá ngắn hoặc quá nhỏ", "Code is too small");
			gO = Lang("Mã không hợp lệ", "Invalid code");
			hu = Lang("Xác nhận hủy mã bảo vệ?", "Remove the security code?");
			ht = Lang("Hãy nhập tên nhân vật", "Enter a character name");
			bC = Lang("Không thể kết nối máy chủ", "Cannot connect to the server");
			im = Lang("Không đủ nguyên liệu", "Not enough materials");
			// zone is a bare word with no trailing space, so a caller adds its own separator
			// before the zone number.
			zone = Lang("Khu", "Zone");

			// Item expiry.
			bO = Lang("Vĩnh viễn", "Permanent");
			// The unit words run from minutes (eU) up to months (eP), and bO covers items that
			// never expire.
			eU = Lang("phút", "min");
			eS = Lang("giờ", "h");
			eR = Lang("ngày", "days");
			eQ = Lang("tuần", "weeks");
			eP = Lang("tháng", "months");

			// Chat channels: name, then the help lines shown in the tab.
			gC = new string[] { Lang("Khu vực", "Map"), Lang("Chat với người chơi gần bạn", "Chat with players nearby") };
			// Every channel array keeps the channel name at index 0 and its help lines after it.
			// gE has four entries while gC, gD and gF have two, so code that shows help lines must
			// use Length rather than a fixed count.
			gD = new string[] { Lang("Nhóm", "Party"), Lang("Chat với thành viên trong nhóm", "Chat with your party") };
			gE = new string[] { Lang("Thế giới", "World"), Lang("Chat với mọi người chơi", "Chat with all players"), Lang("Mỗi tin nhắn tốn phí", "Each message has a fee"), Lang("Thông báo hệ thống cũng hiện ở đây", "System notices show here too") };
			gF = new string[] { Lang("Gia tộc", "Clan"), Lang("Chat với thành viên gia tộc", "Chat with your clan") };
			gB = Lang("Nhấn phím bất kỳ để trả lời", "Press any key to reply");
			hI = Lang("Hệ thống", "System");
			fA = Lang("Bạn chưa có nhóm", "You have no party");
			fF = Lang("Bạn chưa có gia tộc", "You have no clan");
			// gG and gH end with ": " so the message text can follow straight after.
			gG = Lang("Chat thế giới: ", "World chat: ");
			gH = Lang("Chat riêng: ", "Private chat: ");
			// M is "Off" and N is "On". OnText and OffText further down repeat these words in
			// separate fields.
			M = Lang("Tắt", "Off");
			N = Lang("Bật", "On");

			// Gains and server messages.
			eH = Lang("Bạn nhận được", "You got");
			ew = Lang("Yên", "Yen");
			ev = Lang("Xu", "Xu");
			// ex gives "Gold" as the English for the third currency. dk and bK give the lower-case
			// form.
			ex = Lang("Lượng", "Gold");
			cW = Lang("kinh nghiệm", "exp");
			dk = Lang("lượng", "gold");
			// eO[0] is the success text and eO[1] the failure text. Both end with "+" so the
			// caller appends the new level, for example eO[0] + "5" gives "Upgrade succeeded +5".
			eO = new string[] { Lang("Nâng cấp thành công +", "Upgrade succeeded +"), Lang("Nâng cấp thất bại +", "Upgrade failed +") };
			ad = Lang("Bạn nhận được: ", "You got: ");
			// These invitation and request texts start without a name. The player name goes in
			// front, with a space between, and no "#" is used.
			fu = Lang("xin vào nhóm của bạn", "asks to join your party");
			fo = Lang("muốn giao dịch với bạn", "wants to trade with you");
			dE = Lang("muốn kết bạn với bạn", "wants to be your friend");
			fr = Lang("thách đấu bạn", "challenges you to a duel");
			// dT, dU and dS hold "#" for the opponent's name, to be filled with getString.
			dT = Lang("Bạn đã thắng #", "You beat #");
			dU = Lang("Trận đấu với # hòa", "The duel with # is a draw");
			dS = Lang("Bạn đã thua #", "You lost to #");
			// dW starts with a space because it is added directly after the attacker's name, with
			// no separator in between. gs below works the same way.
			dW = Lang(" đang cừu sát bạn", " is attacking you");
			ft = Lang("mời bạn vào nhóm", "invites you to a party");
			dF = Lang("Đã thêm", "Added");
			dG = Lang("vào danh sách bạn", "to friends");
			dH = Lang("Người chơi", "Player");
			bG = Lang("đã từ chối", "declined");
			fs = Lang("mời bạn tỉ thí", "invites you to a match");
			hy = Lang("Vật phẩm đã được bày bán", "The item is on sale");
			hM = Lang("mời bạn đấu đội", "invites you to a team fight");
			dA = Lang("Hiếu chiến:", "Aggression:");
			K = Lang("Số seri:", "Serial:");
			L = Lang("Mã thẻ:", "Card code:");
			bB = Lang("Nhập câu trả lời", "Enter your answer");
			fv = Lang("Vật phẩm đã được khóa", "The item is now locked");
			bx = Lang("Phần thưởng", "Reward");
			gi = Lang("Trống", "Empty");
			bl = Lang("Điểm", "Points");
			bp = Lang("Đã hết lượt", "No turns left");
			bq = Lang("Thời gian", "Time");
			br = Lang("Ải", "Stage");
			bK = Lang("lượng", "gold");
			bw = Lang("Thông báo", "Notice");
			// Here the "#" comes first, so getString(hQ, "Ann") gives "Ann invites you to war.
			// Go?".
			hQ = Lang("# mời bạn đi chiến. Đồng ý?", "# invites you to war. Go?");
			gZ = Lang("Bạn đã học được", "You learned");
			fR = Lang("Hiệu ứng đã hết", "The effect has ended");
			// bL is followed by the new slot count and then cf, giving for example "Bag enlarged
			// to" + " 30 " + "slots".
			bL = Lang("Hành trang được mở rộng lên", "Bag enlarged to");
			cf = Lang("ô", "slots");
			bM = Lang("Mua thành công", "Bought");
			bN = Lang("Không đủ tiền để mua", "Not enough money to buy");
			gs = Lang(" là trưởng nhóm mới", " is the new party leader");
			gt = Lang("Nhóm đã giải tán", "The party was disbanded");
			// fp mixes both styles: the inviter's name goes in front, and the clan name fills "#"
			// through getString.
			fp = Lang("mời bạn vào gia tộc #", "invites you to clan #");
			fq = Lang("xin vào gia tộc", "asks to join the clan");

			// Character selection.
			fL = new string[] { Lang("Tên", "Name"), Lang("Cấp", "Level") };

			// Panels and tabs. Shop panels have the shop at 0 and the bag at 1.
			string bag = Lang("Hành trang", "Bag");
			// ck lists the tabs of the player's own panel in display order, 0 bag to 5 mount. It
			// reuses the local bag text, so the same string object appears in many arrays built
			// from one Lang call.
			ck = new string[] { bag, Lang("Kỹ năng", "Skills"), Lang("Tiềm năng", "Points"), Lang("Thông tin", "Info"), Lang("Trang bị", "Gear"), Lang("Thú cưỡi", "Mount") };
			cF = new string[] { Lang("Dược phẩm", "Potions"), Lang("Trang bị", "Equipment"), Lang("Trang sức", "Jewels"), Lang("Khác", "Others") };
			hH = new string[] { Lang("Vũ khí", "Weapons"), Lang("Trang phục", "Clothes"), Lang("Trang sức", "Jewels"), Lang("Khác", "Others") };
			// Each two-entry array from here on keeps its panel's own tab at index 0 and the
			// shared bag tab at index 1.
			cl = new string[] { Lang("Cửa hàng", "Shop"), bag };
			cm = new string[] { Lang("Vũ khí", "Weapons"), bag };
			cn = new string[] { Lang("Trang phục", "Clothes"), bag };
			co = new string[] { Lang("Trang sức", "Jewels"), bag };
			cp = new string[] { Lang("Dược phẩm", "Potions"), bag };
			cq = new string[] { Lang("Tạp hóa", "Goods"), bag };
			cr = new string[] { Lang("Thú cưỡi", "Mounts"), bag };
			cs = new string[] { Lang("Danh hiệu", "Titles"), bag };
			ct = new string[] { Lang("Thời trang", "Fashion"), bag };
			cu = new string[] { Lang("Hiệu ứng", "Effects"), bag };
			cv = new string[] { Lang("Sách kỹ năng", "Skill books"), bag };
			// cG has only one tab and no bag tab, so code that always reads index 1 would throw on
			// it. hK below has a single entry as well.
			cG = new string[] { Lang("Vật phẩm", "Items") };
			cw = new string[] { Lang("Vật phẩm nhiệm vụ", "Quest items"), bag };
			cx = new string[] { Lang("Sự kiện", "Event"), bag };
			cy = new string[] { Lang("Kỹ năng", "Skills"), bag };
			cz = new string[] { Lang("Ghép đồ", "Crafting"), bag };
			cA = new string[] { Lang("Nâng cấp", "Upgrade"), bag };
			cB = new string[] { Lang("Bày bán", "Put on sale"), bag };
			cC = new string[] { Lang("Chuyển cấp", "Move level"), bag };
			cH = new string[] { Lang("Tách", "Split"), bag };
			cK = new string[] { Lang("Nâng cấp bằng phù", "Rune upgrade"), bag };
			cL = new string[] { Lang("Nâng cấp bằng bùa", "Charm upgrade"), bag };
			cI = new string[] { Lang("Giao dịch", "Trade"), bag };
			// cD and cJ hold the same texts, but as two separate arrays.
			cD = new string[] { Lang("Ghép", "Combine"), bag };
			cJ = new string[] { Lang("Ghép", "Combine"), bag };
			cE = new string[] { Lang("Rương đồ", "Storage"), bag };
			// cE2 follows the same pattern as cE, with the pick-up list in place of storage.
			cE2 = new string[] { Lang("Nhặt đồ", "Pick-up list"), bag };
			hK = new string[] { Lang("Lật thẻ", "Card flip") };
			// hL ends with ": " so the remaining count can be appended to it.
			hL = Lang("Còn lại: ", "Left: ");

			// Money lines under the panels.
			cc = Lang("Chọn vật phẩm để bán", "Choose an item to sell");
			ca = Lang("Chọn vật phẩm để mua", "Choose an item to buy");
			cb = Lang("Chọn vật phẩm trong hành trang", "Choose an item in the bag");
			// bY labels the xu kept in storage, shown in the money line under the panel.
			bY = Lang("Xu trong rương", "Xu stored");

			// Upgrade and refine.
			ip = Lang("Lần", "Try");
			// cU opens a parenthesis and ends in a space, so the caller appends the percentage and
			// the closing ")".
			cU = Lang("(Tỉ lệ ", "(Chance ");
			w = Lang("Phí", "Fee");
			// Index 0 is an empty string so that indices 1 to 3 line up with the charm levels:
			// it[2] is "charm lv2".
			it = new string[] { "", Lang("bùa cấp 1", "charm lv1"), Lang("bùa cấp 2", "charm lv2"), Lang("bùa cấp 3", "charm lv3") };
			il = Lang("Vật phẩm này không thể nâng cấp", "This item cannot be upgraded");
			cP = Lang("Nâng lên cấp", "Upgrade to level");
			I = Lang("(có bảo hiểm)", "(protected)");
			// cS, cQ and cR hold "#" for the amount. For example, getString(cS, "1000") gives
			// "Needs 1000 xu".
			cS = Lang("Cần # xu", "Needs # xu");
			cQ = Lang("Cần # xu hoặc yên", "Needs # xu or yen");
			cR = Lang("Thêm # lượng", "Plus # gold");
			cT = Lang("Tỉ lệ thành công", "Success chance");
			// cM, ic, cN and bU are instruction lines shown one line per entry in the upgrade,
			// charm, refine and level-move panels. cN has a fourth line, while the others have
			// three.
			cM = new string[] { Lang("Đặt vật phẩm cần nâng cấp", "Put the item to upgrade"), Lang("Đặt đá vào các ô trống", "Put stones in the empty slots"), Lang("Rồi chọn Thực hiện", "Then choose Start") };
			ic = new string[] { Lang("Đặt bùa cần ghép vào ô", "Put the charms to combine"), Lang("Có thể thêm một viên đá", "A stone may go with them"), Lang("Rồi chọn Thực hiện", "Then choose Start") };
			cN = new string[] { Lang("Đặt trang bị vào ô giữa", "Put gear in the middle slot"), Lang("Đặt đá vào các ô trống", "Put stones in the empty slots"), Lang("Rồi chọn Thực hiện", "Then choose Start"), Lang("Chọn vật phẩm cần luyện", "Choose an item to refine") };
			bU = new string[] { Lang("Đặt đồ đã nâng cấp,", "Put an upgraded item,"), Lang("một đồ cùng loại cấp 0 và giấy", "a level-0 one of its kind, a scroll"), Lang("Chọn Thực hiện để chuyển cấp", "Choose Start to move the level") };
			fP = Lang("Vật phẩm", "Item");
			fQ = Lang("Giá bán", "Price");
			hz = Lang("Cần có ít nhất", "You need at least");
			// hA is the same literal in both languages and is shown after hz.
			hA = Lang("5000 xu", "5000 xu");
			u = Lang("Chờ", "Wait");
			eT = Lang("giây", "sec");
			cd = Lang("Hãy khóa giao dịch", "Lock the trade first");
			dX = Lang("Điểm tiềm năng", "Stat points");
			// dQ lists the four stats in order, strength, agility, vitality and spirit, with the
			// points-left line at index 4. gz and gA keep that same order.
			dQ = new string[] { Lang("Sức mạnh", "Strength"), Lang("Thân pháp", "Agility"), Lang("Thể lực", "Vitality"), Lang("Tinh thần", "Spirit"), Lang("Điểm còn lại", "Points left") };
			gy = new string[] { Lang("Hãy chọn môn phái", "Choose a school") };
			// gz and gA describe the same four stats but with different effects. Which one is
			// shown is decided outside this file.
			gz = new string[] { Lang("Sức mạnh tăng tấn công", "Strength raises attack"), Lang("Thân pháp tăng né tránh", "Agility raises dodge"), Lang("Thể lực tăng HP", "Vitality raises HP"), Lang("Tinh thần tăng MP", "Spirit raises MP"), Lang("Điểm còn lại", "Points left") };
			gA = new string[] { Lang("Sức mạnh tăng HP", "Strength raises HP"), Lang("Thân pháp tăng chính xác", "Agility raises accuracy"), Lang("Thể lực tăng phòng thủ", "Vitality raises defence"), Lang("Tinh thần tăng tấn công", "Spirit raises attack"), Lang("Điểm còn lại", "Points left") };
			fx = Lang("Khu vực", "Zones");
			fy = Lang("Người chơi", "Players");
			fz = Lang("Nhóm", "Parties");
			fd = Lang("Không thể dùng vật phẩm này", "This item cannot be used");
			eZ = Lang("Cần chọn ít nhất 2 vật phẩm", "Choose at least 2 items");
			ff = Lang("Không đủ xu", "Not enough xu");
			fe = Lang("Vật phẩm sẽ bị khóa. Tiếp tục?", "The item will be locked. Go on?");
			lif = Lang("Chỉ được dùng 1 viên đá", "Only one stone can be used");
			ij = Lang("Cần ít nhất 3 nguyên liệu", "Needs at least 3 materials");
			ig = Lang("Nguyên liệu không phù hợp", "Wrong materials");
			ik = Lang("Đã đủ số lượng", "The slots are full");
			fh = Lang("Không đủ xu hoặc yên", "Not enough xu or yen");
			fg = Lang("Không đủ lượng", "Not enough gold");
			// fi and fj are yes/no confirmations, so the caller shows them with both accept and
			// cancel choices.
			fi = Lang("Tỉ lệ đã vượt quá 100%. Tiếp tục?", "The chance is over 100%. Go on?");
			fj = Lang("Vật phẩm sẽ bị khóa sau khi nâng. Tiếp tục?", "The item will be locked. Go on?");
			fk = Lang("Vật phẩm chưa được nâng cấp", "The item is not upgraded");
			fl = Lang("Hành trang không đủ chỗ", "Not enough room in the bag");
			fm = Lang("Tách vật phẩm này?", "Split this item?");

			// Lists: party, nearby, friends, stands.
			dz = Lang("Người chơi gần", "Nearby");
			gj = Lang("Không có ai gần bạn", "Nobody is near you");
			bz = Lang("Cấp", "Lv");
			dy = Lang("Nhóm", "Party");
			gh = Lang("Bạn chưa có nhóm", "You have no party");
			hD = Lang("Người bán", "Seller");
			ao = Lang("Giá", "Price");
			// hF with hG gives the "Under 1 min" text, and hE begins a remaining-time line.
			hF = Lang("Dưới", "Under");
			hG = Lang("1 phút", "1 min");
			hE = Lang("Còn", "Left");
			// dB[0] is the friends tab and dB[1] the enemies tab. dC and dR are the empty-list
			// messages for each.
			dB = new string[] { Lang("Bạn bè", "Friends"), Lang("Kẻ thù", "Enemies") };
			dD = Lang("Online", "Online");
			dC = Lang("Chưa có bạn bè", "No friends yet");
			dR = Lang("Chưa có kẻ thù", "No enemies yet");
			fb = Lang("Không có ai", "Nobody");

			// Quests.
			ds = new string[] { Lang("Nhiệm vụ chính", "Main quest"), Lang("Nhiệm vụ phụ", "Side quest") };
			// fX holds pieces joined around a name and a place, for example fX[0] + npc + fX[1] +
			// map + fX[2]. The pieces carry their own spaces. fX[3] is a whole message on its own.
			fX = new string[] { Lang("Hãy gặp ", "Talk to "), Lang(" tại ", " in "), Lang(" để nhận nhiệm vụ", " to get a quest"), Lang("Bạn đã hoàn thành mọi nhiệm vụ", "You have done every quest") };
			fZ = Lang("Hãy lên cấp để nhận nhiệm vụ mới", "Level up to get a new quest");
			cY = Lang("Tiêu diệt", "Defeat");
			cZ = Lang("Đã tiêu diệt", "Defeated");
			hJ = Lang("Đang tìm boss", "Looking for the boss");
			// da begins a find-and-defeat goal, and cY and cZ label the kill counts of quest
			// targets.
			da = Lang("Tìm và diệt", "Find and defeat");
			db = Lang("Thất bại:", "Failed:");
			dc = Lang("Hết thời gian", "Time is up");

			// Item details.
			bu = Lang("Chọn vật phẩm để xem", "Choose an item to view");
			// Each hS row is a two-line clan status. Row 0 is awaiting approval, then about to
			// open, in an event, locked, and disbanding.
			hS = new string[][]
			{
				new string[] { Lang("Gia tộc đang chờ", "The clan is waiting"), Lang("để được xét duyệt", "for approval") },
				new string[] { Lang("Gia tộc đang", "The clan is"), Lang("chuẩn bị khai mở", "about to open") },
				new string[] { Lang("Gia tộc đang", "The clan is"), Lang("tham gia sự kiện", "in an event") },
				new string[] { Lang("Gia tộc đang", "The clan is"), Lang("bị khóa", "locked") },
				new string[] { Lang("Gia tộc đang", "The clan is"), Lang("giải tán", "disbanding") }
			};
			cX = Lang("Đã khóa", "Locked");
			dd = Lang("Chưa khóa", "Not locked");
			bR = Lang("Không thể giao dịch", "Cannot be traded");
			bP = Lang("Có thể nâng cấp", "Can be upgraded");
			bQ = Lang("Có thể giao dịch", "Can be traded");
			// fw is indexed 0 female, 1 male, 2 either.
			fw = new string[] { Lang("Giới tính: Nữ", "Gender: female"), Lang("Giới tính: Nam", "Gender: male"), Lang("Giới tính: Cả hai", "Gender: any") };
			dq = Lang("Cấp yêu cầu:", "Required level:");
			dr = Lang("Phái yêu cầu:", "Required school:");
			// eG names six item grades from common to divine. fK below repeats them in lower case
			// for use inside sentences, in the same order.
			eG = new string[] { Lang("Thường", "Common"), Lang("Tốt", "Good"), Lang("Hiếm", "Rare"), Lang("Quý", "Epic"), Lang("Huyền thoại", "Legend"), Lang("Thần", "Divine") };
			de = Lang("Hạn dùng", "Expires");
			// These price lines carry "#" for the amount and differ only in currency and in buy,
			// price or sell wording.
			dh = Lang("Mua: # xu", "Buy: # xu");
			dg = Lang("Giá: # xu", "Price: # xu");
			di = Lang("Mua: # yên", "Buy: # yen");
			dj = Lang("Mua: # lượng", "Buy: # gold");
			df = Lang("Bán: # yên", "Sell: # yen");
			by = Lang("Cấp", "Level");
			fJ = new string[] { Lang("Bộ", "Set"), Lang("Mặc đủ bộ để nhận thêm", "Wear the full set for a bonus") };
			// fI has 16 slot names, indices 0 to 15, in the same order as the first 16 rows of eE:
			// hat, weapon, armour, necklace, gloves, ring, pants, jade, boots, charm, mount, mask,
			// cape, title, fashion, effect.
			fI = new string[] { Lang("Nón", "Hat"), Lang("Vũ khí", "Weapon"), Lang("Áo", "Armour"), Lang("Dây chuyền", "Necklace"), Lang("Găng tay", "Gloves"), Lang("Nhẫn", "Ring"), Lang("Quần", "Pants"), Lang("Ngọc bội", "Jade"), Lang("Giày", "Boots"), Lang("Phù", "Charm"), Lang("Thú cưỡi", "Mount"), Lang("Mặt nạ", "Mask"), Lang("Áo choàng", "Cape"), Lang("Danh hiệu", "Title"), Lang("Thời trang", "Fashion"), Lang("Hiệu ứng", "Effect") };
			fK = new string[] { Lang("thường", "common"), Lang("tốt", "good"), Lang("hiếm", "rare"), Lang("quý", "epic"), Lang("huyền thoại", "legend"), Lang("thần", "divine") };
			iq = Lang("Kinh nghiệm", "Exp");
			ir = Lang("Tấn công", "Attack");
			ia = Lang("Phòng thủ", "Defence");
			hN = Lang("Số lượng", "Amount");
			ib = Lang("Thuộc tính", "Stats");

			// Own panel.
			dK = new string[] { Lang("Tên: ", "Name: "), Lang("Hiếu chiến: ", "Aggression: "), Lang("Cấp: ", "Level: "), Lang("Lớp: ", "Class: "), Lang("Phái: ", "School: "), "HP: ", "MP: ", Lang("Tốc độ: ", "Speed: "), Lang("Tấn công: ", "Attack: "), Lang("Kháng hỏa: ", "Fire res: "), Lang("Kháng băng: ", "Ice res: "), Lang("Kháng phong: ", "Wind res: "), Lang("Giảm sát thương: ", "Damage cut: "), Lang("Chính xác: ", "Accuracy: "), Lang("Né tránh: ", "Dodge: "), Lang("Chí mạng: ", "Critical: "), Lang("Phản đòn: ", "Counter: "), Lang("Khắc chế: ", "Suppress: "), Lang("Hạ khắc chế: ", "Resist: ") };
			// school[0] means no school yet. Indices 1 to 3 are fire, ice and wind, which is also
			// the order of the resistance labels in dK.
			school = new string[] { Lang("Chưa vào phái", "None"), Lang("Hỏa", "Fire"), Lang("Băng", "Ice"), Lang("Phong", "Wind") };
			dl = Lang("Chưa có", "None");
			// dL starts with a space so it can follow a count, as in "3" + dL.
			dL = Lang(" lần", " times");
			// dN has 20 labels, each ending with ": " so the value can follow directly.
			dN = new string[] { Lang("Điểm hoạt động: ", "Activity: "), Lang("Danh vọng: ", "Fame: "), Lang("Điểm chiến: ", "Battle points: "), Lang("Điểm thắng: ", "Wins: "), Lang("Điểm thua: ", "Losses: "), Lang("Điểm tích lũy: ", "Saved points: "), Lang("Điểm nhiệm vụ: ", "Quest points: "), Lang("Điểm sự kiện: ", "Event points: "), Lang("Điểm đóng góp: ", "Contribution: "), Lang("Điểm gia tộc: ", "Clan points: "), Lang("Điểm thưởng: ", "Bonus points: "), Lang("Nhiệm vụ ngày: ", "Daily quests: "), Lang("Tà thú còn: ", "Beast runs: "), Lang("Xếp hạng: ", "Rank: "), Lang("Hạng cao nhất: ", "Best rank: "), Lang("Gia tộc: ", "Clan: "), Lang("Vào hang còn: ", "Cave runs: "), Lang("Điểm PK: ", "PK points: "), Lang("Lôi đài còn: ", "Arena runs: "), Lang("Chiến trường còn: ", "Battlefield runs: ") };

			// Auto play panel.
			gl = new string[] { Lang("Tự động", "Auto"), Lang("Danh sách bạn", "Friend list"), Lang("Danh sách thù", "Enemy list"), Lang("Nhóm", "Party"), Lang("Danh sách nhóm", "Party list"), Lang("Cài đặt", "Settings"), Lang("Mã bảo vệ", "Security code"), Lang("Tự động", "Auto play") };
			// hT has 22 switch labels. Its index order is the order the auto play settings are
			// listed in, so inserting an entry shifts every later option.
			hT = new string[] { Lang("Tự dùng HP", "Auto HP"), Lang("Tự dùng MP", "Auto MP"), Lang("Tự ăn", "Auto food"), Lang("Dùng chiêu hỗ trợ", "Use buffs"), Lang("Dùng phân thân", "Use clone"), Lang("Nhặt yên", "Pick yen"), Lang("Nhặt HP, MP", "Pick HP, MP"), Lang("Nhặt đá", "Pick stones"), Lang("Luyện đá", "Refine stones"), Lang("Nhặt trang bị", "Pick gear"), Lang("Nhặt vật phẩm NV", "Pick quest items"), Lang("Không nhặt", "Pick nothing"), Lang("Hồi sinh", "Revive"), Lang("Tìm khu trống", "Find empty zone"), Lang("Tự mua thức ăn", "Buy food"), Lang("Tự sát khi hết MP", "Quit when out of MP"), Lang("Tự kết nối lại", "Auto reconnect"), Lang("Bỏ qua boss", "Skip bosses"), Lang("Đánh tinh anh", "Hit elites"), Lang("Đánh thủ lĩnh", "Hit leaders"), Lang("Cộng tiềm năng", "Add stat points"), Lang("Cộng kỹ năng", "Add skill points") };
			hV = Lang("Chạm để bật/tắt", "Tap to switch");
			// hV is the prompt for touch screens and hU the one for key input.
			hU = Lang("Nhấn 5 để bật/tắt", "Press 5 to switch");
			hZ = Lang("Không dùng được khi đang giao dịch", "Not while trading");

			// Top-right status lines.
			bi = Lang("Còn lại", "Left");
			// bj and bk are the short side names. dv, dw and dx below give longer forms, and a
			// neutral one.
			bj = Lang("Phe trắng", "White");
			bk = Lang("Phe đen", "Black");
			// dM[0] is unranked, and dM[n] is rank n for n from 1 to 5.
			dM = new string[] { Lang("Chưa xếp hạng", "Unranked"), Lang("Hạng 1", "Rank 1"), Lang("Hạng 2", "Rank 2"), Lang("Hạng 3", "Rank 3"), Lang("Hạng 4", "Rank 4"), Lang("Hạng 5", "Rank 5") };
			bd = Lang("điểm tiềm năng", "stat points");
			be = Lang("điểm kỹ năng", "skill points");
			aY = Lang("tin nhắn mới", "new messages");
			// aZ[0] covers both party and clan messages, aZ[1] clan only, and aZ[2] party only.
			aZ = new string[] { Lang("Tin nhắn mới của nhóm và gia tộc", "New party and clan messages"), Lang("Tin nhắn mới của gia tộc", "New clan message"), Lang("Tin nhắn mới của nhóm", "New party message") };
			du = Lang("Đi tới", "Go to");
			dv = Lang("Phe trắng", "White side");
			dw = Lang("Phe đen", "Black side");
			dx = Lang("Trung lập", "Neutral");
			// dV[0] is empty so that an ordinary monster gets no tag. Indices 1 to 3 are elite,
			// leader and boss.
			dV = new string[] { "", Lang("Tinh anh", "Elite"), Lang("Thủ lĩnh", "Leader"), Lang("Boss", "Boss") };

			// Equipment slots, one or two lines each; the mount slots (16 on) always two, as the mount tab draws both.
			eE = new string[][]
			{
				new string[] { Lang("Nón", "Hat") }, new string[] { Lang("Vũ", "Wea"), Lang("khí", "pon") },
				new string[] { Lang("Áo", "Armour") }, new string[] { Lang("Dây", "Neck"), Lang("chuyền", "lace") },
				new string[] { Lang("Găng", "Gloves") }, new string[] { Lang("Nhẫn", "Ring") },
				new string[] { Lang("Quần", "Pants") }, new string[] { Lang("Ngọc", "Jade") },
				new string[] { Lang("Giày", "Boots") }, new string[] { Lang("Phù", "Charm") },
				new string[] { Lang("Thú", "Mount") }, new string[] { Lang("Mặt", "Mask") },
				new string[] { Lang("Áo", "Cape"), Lang("choàng", "") }, new string[] { Lang("Danh", "Title"), Lang("hiệu", "") },
				new string[] { Lang("Thời", "Fash"), Lang("trang", "ion") }, new string[] { Lang("Hiệu", "Effect"), Lang("ứng", "") },
				new string[] { Lang("Yên", "Saddle"), "" }, new string[] { Lang("Dây", "Rein"), "" },
				new string[] { Lang("Móng", "Shoes"), "" }, new string[] { Lang("Giáp", "Armour"), "" },
				new string[] { Lang("Mũ", "Helm"), "" }, new string[] { Lang("Chuông", "Bell"), "" },
				new string[] { Lang("Đuôi", "Tail"), "" }, new string[] { Lang("Cánh", "Wings"), "" }
			};

			// Clan.
			fC = new string[] { Lang("Gia tộc", "Clan"), Lang("Thành viên", "Members"), Lang("Kho", "Store"), Lang("Nhật ký", "Log"), Lang("Xin vào", "Requests") };
			// fD has 13 clan info labels ending with ": ". They follow the five clan tabs in fC.
			fD = new string[] { Lang("Gia tộc: ", "Clan: "), Lang("Tộc trưởng: ", "Leader: "), Lang("Thành viên: ", "Members: "), Lang("Cấp: ", "Level: "), Lang("Kinh nghiệm: ", "Exp: "), Lang("Ngân sách: ", "Funds: "), Lang("Ngày lập: ", "Founded: "), Lang("Cống hiến: ", "Given: "), Lang("Thu hôm nay: ", "Income today: "), Lang("Chi hôm nay: ", "Spent today: "), Lang("Phí duy trì: ", "Upkeep: "), Lang("Tuần: ", "Week: "), Lang("Phí sử dụng: ", "Use fee: ") };
			fB = Lang("xu mỗi ngày", "xu a day");
			// go lists clan ranks from leader at 0 down to elite at 3.
			go = new string[] { Lang("Tộc trưởng", "Leader"), Lang("Tộc phó", "Deputy"), Lang("Trưởng lão", "Elder"), Lang("Ưu tú", "Elite") };
			gn = new string[] { Lang("Quản lý", "Manage"), Lang("Phong chức", "Promote"), Lang("Giáng chức", "Demote"), Lang("Thông tin", "Info"), Lang("Menu", "Menu") };
			// gp is the clan menu list of nine actions. Inserting an entry shifts the index of
			// every action after it.
			gp = new string[] { Lang("Chỉ hiện online", "Online only"), Lang("Rời gia tộc", "Leave clan"), Lang("Thông báo", "Notice"), Lang("Xin vào", "Apply"), Lang("Giải tán", "Disband"), Lang("Đóng góp", "Donate"), Lang("Mời đi chiến", "Invite to war"), Lang("Mời vào đấu", "Invite to fight"), Lang("Nâng cấp", "Level up") };
			gI = Lang("Phong tộc phó", "Make deputy");
			gJ = Lang("Bãi chức", "Remove rank");
			gK = Lang("Đuổi khỏi gia tộc", "Expel");
			hv = Lang("Xếp theo giá", "Sort by price");
			hx = Lang("Xếp theo tên", "Sort by name");
			hw = Lang("Xếp theo cấp", "Sort by level");
			gq = Lang("Danh sách nhặt", "Pick-up list");
			gv = Lang("Kết bạn", "Add friend");
			Q = Lang("Tạo mã bảo vệ", "Set security code");
			J = Lang("Mở khóa", "Unlock");
			gW = Lang("Đổi mã bảo vệ", "Change code");
			gV = Lang("Hủy mã bảo vệ", "Remove code");
			ga = Lang("Tạo nhóm", "New party");
			// gk, fV and gr are menu lists for another player. Their indices are tied to the order
			// of their initializers.
			gk = new string[] { Lang("Mời tỉ thí", "Invite to match"), Lang("Mời đấu đội", "Team fight"), Lang("Thách đấu", "Duel"), Lang("Cừu sát", "Attack") };
			fV = new string[] { Lang("Giao dịch", "Trade"), Lang("Thách đấu", "Duel"), Lang("Cừu sát", "Attack"), Lang("Kết bạn", "Add friend"), Lang("Mời vào nhóm", "Invite to party"), Lang("Hồi sinh", "Revive"), Lang("Xem thông tin", "View info"), Lang("Chat riêng", "Whisper"), Lang("Mời vào gia tộc", "Invite to clan"), Lang("Xin vào gia tộc", "Ask to join clan"), Lang("Nhận đơn xin vào", "Join requests"), Lang("Theo sau", "Follow") };
			gr = new string[] { Lang("Đuổi khỏi nhóm", "Kick"), Lang("Nhường trưởng nhóm", "Make leader"), Lang("Kết bạn", "Add friend") };
			gg = Lang("Làm mới", "Refresh");
			gf = Lang("Xin vào nhóm", "Ask to join");
			gx = Lang("Xóa người này khỏi danh sách?", "Remove this player from the list?");
			// fH rows 0 to 2 are single actions. Row 3 is a heading followed by the three
			// destinations in that same order, and row 4 closes the menu.
			fH = new string[][]
			{
				new string[] { Lang("Về làng", "Go to town") },
				new string[] { Lang("Về trường", "Go to school") },
				new string[] { Lang("Tới bản đồ gần nhất", "Go to the nearest map") },
				new string[] { Lang("Đi tới", "Go to"), Lang("Làng", "Town"), Lang("Trường", "School"), Lang("Bản đồ gần nhất", "Nearest map") },
				new string[] { Lang("Đóng", "Close") }
			};

			// Menus of the game screen.
			gm = new string[] { Lang("Bản đồ", "Map"), Lang("Nhiệm vụ", "Quests"), Lang("Gia tộc", "Clan") };
			// dI holds 19 menu captions. Indices 5 and 6 carry the same text in both languages.
			dI = new string[] { Lang("Trò chơi", "Game"), Lang("Bản thân", "Myself"), Lang("Bản đồ", "Map"), Lang("Tổng hợp", "General"), Lang("Thoát", "Log out"), Lang("Tính năng", "Features"), Lang("Tính năng", "Features"), Lang("Xã hội", "Social"), Lang("Nhóm", "Party"), Lang("Gia tộc", "Clan"), Lang("Bạn bè", "Friends"), Lang("Kẻ thù", "Enemies"), Lang("Cửa hàng", "Shop"), Lang("Sự kiện", "Events"), Lang("Cài đặt", "Settings"), Lang("Trợ giúp", "Help"), Lang("Đổi khu", "Change zone"), Lang("Xếp hạng", "Rankings"), Lang("Tin nhắn", "Messages") };
			// bA is the log-out confirmation, paired with the log-out entry at dI[4].
			bA = Lang("Bạn có muốn thoát?", "Do you want to log out?");
			gw = Lang("Không thể tấn công mục tiêu này", "You cannot attack this target");
			io = Lang("Nói chuyện", "Talk");
			is_Renamed = Lang("Vào cửa", "Enter");
			fS = Lang("Đã dùng", "Used");
			fT = Lang("Hết bùa trong hành trang", "No charm in the bag");
			fU = Lang("Hết cờ trong hành trang", "No flag in the bag");
			bH = Lang("Đang tải...", "Loading...");
			dZ = Lang("Không đủ MP", "Not enough MP");
			fN = Lang("Hãy trang bị vũ khí", "Equip a weapon first");
			fM = Lang("Chưa học kỹ năng này", "Skill not learned yet");
			er = Lang("Nhập số điểm", "Enter points");
			bF = Lang("Nhập tên", "Enter a name");
			leo = Lang("Gợi ý", "Hint");

			// Bag, storage and use checks.
			ej = Lang("Không còn ô trống", "No free slot");
			// in_Renamed contains the level limit as literal text, so changing the rule in code
			// does not update this message.
			in_Renamed = Lang("Chỉ nhận vật phẩm trên +11", "Only items above +11 can go here");
			eb = Lang("Không thể di chuyển vật phẩm này", "This item cannot be moved");
			id = Lang("Không thể dùng ở đây", "Cannot be used here");
			// ie and eh hold the same message in separate fields, as do ej and ef.
			ie = Lang("Vật phẩm không phù hợp", "Wrong item");
			ih = Lang("Đá cấp thấp không thể luyện", "Low stones cannot be refined");
			ii = Lang("Chỉ được đặt một loại đá", "Only one kind of stone");
			ec = Lang("Chỉ đặt được đá", "Only stones can go here");
			iu = Lang("Vật phẩm đã đạt giới hạn", "The item is at its limit");
			eh = Lang("Vật phẩm không phù hợp", "Wrong item");
			eg = Lang("Vật phẩm đã đạt cấp tối đa", "The item is at max level");
			ef = Lang("Không còn ô trống", "No free slot");
			ed = Lang("Chỉ đặt được đá hoặc bảo hiểm", "Only stones or protection go here");
			ee = Lang("Chỉ đặt được nguyên liệu", "Only materials go here");
			eN = Lang("Số lượng vượt quá số đang có", "You do not have that many");
			eD = Lang("Bạn có chắc muốn bán?", "Sell this item?");
			eI = Lang("Hãy nhập số lượng", "Enter a quantity");
			eL = Lang("Số xu không hợp lệ", "Invalid xu amount");
			eK = Lang("Không đủ xu để gửi", "Not enough xu to deposit");
			eM = Lang("Không đủ xu để rút", "Not enough xu to withdraw");
			ea = Lang("Vật phẩm đã khóa, không thể giao dịch", "Locked items cannot be traded");
			ei = Lang("Ô giao dịch đã đầy", "The trade slots are full");
			fa = Lang("Giới tính không phù hợp", "Wrong gender");
			fc = Lang("Chưa đủ cấp độ", "Your level is too low");
			eC = Lang("Vật phẩm sẽ bị khóa khi mặc. Tiếp tục?", "The item locks when worn. Go on?");
			hf = Lang("Nhập số lượng tách", "Amount to split");
			fO = Lang("Vật phẩm đã khóa không thể vứt", "Locked items cannot be dropped");
			et = Lang("Nhập số lượng", "Enter a quantity");
			eJ = Lang("Không thể bán trang bị đã nâng cấp", "Upgraded gear cannot be sold");
			es = Lang("Nhập số xu", "Enter xu");
			el = Lang("Hãy nhập số", "Enter a number");
			ek = Lang("Vượt quá số điểm đang có", "More than the points you have");
			eq = Lang("Hãy nhập nội dung", "Enter some text");

			// Login, register and verification forms, character creation, local settings.
			AccountText = Lang("Tài khoản", "Account");
			PasswordText = Lang("Mật khẩu", "Password");
			// EmailText is a literal, the same in both languages.
			EmailText = "Email";
			PhoneText = Lang("Số điện thoại", "Phone number");
			Password2Text = Lang("Mật khẩu cấp 2", "Second password");
			IdCardText = Lang("Số CMND", "ID card number");
			IssuePlaceText = Lang("Nơi cấp", "Place of issue");
			FullNameText = Lang("Họ tên", "Full name");
			IssueDateText = Lang("Ngày cấp", "Date of issue");
			LoginText = Lang("Đăng nhập", "Log in");
			RegisterText = Lang("Đăng ký", "Register");
			ForgotPasswordText = Lang("Quên mật khẩu", "Forgot password");
			EmptyLoginText = Lang("Bạn chưa nhập tài khoản hoặc mật khẩu", "Enter your account and password");
			// MissingFieldText ends with a space, or with ": " in English, so a field label can
			// follow. For example, with English chosen it combines with PasswordText as "Please
			// enter: Password".
			MissingFieldText = Lang("Bạn chưa nhập ", "Please enter: ");
			ChooseServerText = Lang("Chọn server", "Choose server");
			PlayNowText = Lang("Chơi ngay", "Play now");
			RegisterEmailText = Lang("Đăng ký (email)", "Register (e-mail)");
			RegisterPhoneText = Lang("Đăng ký (SĐT)", "Register (phone)");
			RegisterCardText = Lang("Đăng ký (CMND)", "Register (ID card)");
			CreateText = Lang("Tạo", "Create");
			CreateCharText = Lang("Tạo nhân vật", "New character");
			// HairText ends with a space so that a number or name can follow it.
			HairText = Lang("Tóc ", "Hair ");
			// ScreenSizeText, SoundText and LowGraphicsText end with ": " and are followed by
			// OnText, OffText or a size value.
			ScreenSizeText = Lang("Màn hình: ", "Screen: ");
			SoundText = Lang("Âm thanh: ", "Sound: ");
			LowGraphicsText = Lang("Đồ họa thấp: ", "Low graphics: ");
			OnText = Lang("Bật", "On");
			OffText = Lang("Tắt", "Off");
			// The "#" receives the chosen screen size through getString.
			ScreenSizeNoticeText = Lang("Kích thước màn hình # có hiệu lực khi mở lại trò chơi", "The screen size # takes effect when the game starts again");
			VerifyText = Lang("Xác thực", "Verify");
			VerifyAccountText = Lang("Xác thực tài khoản", "Account verification");

			// Card form and countdown dialog.
			hh = Lang("Số seri", "Serial");
			hg = Lang("Mã thẻ", "Card code");
			hd = Lang("Nạp thẻ cào", "Top up by card");
			hi = Lang("Số seri", "Serial");
			hj = Lang("Mã thẻ", "Card code");
			he = Lang("Nạp thẻ", "Top up");
			g = Lang("Điểm", "Points");
			// c and d end with ": " so that the fee and the count of turns can be appended.
			c = Lang("Phí: ", "Fee: ");
			d = Lang("Số lượt: ", "Turns: ");
			b = Lang("Đang chờ...", "Waiting...");
			ayytema = "";
		}

	}
}
