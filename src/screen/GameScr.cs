/*
 * Holds the state that the game screen's pieces share, mostly as static fields reached through the
 * single instance gI creates, together with the code that opens, lays out and closes its popup
 * panels. Each panel opener calls ClearState first, then sets its own flag and soft keys; the
 * other order would let ClearState undo them. ClearState writes items held by the previous panel
 * back to their bag slots by index, clears every panel flag and restores the default soft keys.
 * a(bool) works out the view size, the clamped camera, the visible tile window and the HUD and
 * skill-slot positions from the canvas size, TileMap and the local character, so those and
 * SkillList must exist before it runs. The remaining methods turn experience into levels, empty
 * per-map and per-character state, fill skill slots from saved id bytes and read the part, effect,
 * arrow and skill-effect tables from stored records.
 */
#region

using Auth;
using Game3;
using javax.microedition.lcdui;
using Library;
using Maps;
using model;
using network;
using player;
using Exception = System.Exception;
using Math = System.Math;

#endregion

namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Nine amounts in ascending order, from 10000 to 5000000, held as text, so any caller
        /// needing the number has to parse the entry.
        /// </summary>
        public string[] XuAmounts = new[]
                                        {
                                            "10000", "20000", "30000", "50000", "100000", "200000", "500000",
                                            "1000000", "5000000"
                                        };

        public string promptText = string.Empty;

        public string tradeText = string.Empty;

        /// <summary>
        /// A value of -1 means no index is active. ShowItemScreen turns a value above 0 into a
        /// cursor row through Char.d, and treats 0 the same as none by resetting it to -1.
        /// </summary>
        public int ActiveCharIndex = -1;

        // The target index kept aside while ActiveCharIndex is replaced; -1 when none is kept.
        public int SavedActiveCharIndex = -1;

        public int pendingIndex = -1;

        private readonly int pageSize = 6;

        private readonly int[] markerXs = new int[2];

        private readonly int[] markerYs = new int[2];

        private int cycleIndex = -1;

        private readonly int[] LevelColors = new[]
                                                 {
                                                     0, 0, 0, 0, 600841, 600841, 667658, 667658, 3346944,
                                                     3346688, 4199680, 5052928, 3276851, 3932211, 4587571, 5046280,
                                                     6684682, 3359744
                                                 };

        /// <summary>
        /// Each of the five rows holds six values, the same count as BandSizes has entries, and
        /// every row falls steadily from its first value to its last.
        /// </summary>
        private readonly int[][] ActionTexts = new[]
                                                   {
                                                       new[] { 18687, 16869, 15052, 13235, 11161, 9344 },
                                                       new[] { 45824, 39168, 32768, 26112, 19712, 13056 },
                                                       new[] { 16744192, 15037184, 13395456, 11753728, 10046464, 8404992 },
                                                       new[] { 13500671, 12058853, 10682572, 9371827, 7995545, 6684800 },
                                                       new[] { 16711705, 15007767, 13369364, 11730962, 10027023, 8388621 }
                                                   };

        /// <summary>
        /// Six band sizes, the first 2 and the other five 1, so they add up to 7.
        /// </summary>
        private readonly int[] BandSizes = new[] { 2, 1, 1, 1, 1, 1 };

        /// <summary>
        /// Three direction words, in the order LEFT, UP, RIGHT.
        /// </summary>
        public string[] maStr = new[] { "LEFT", "UP", "RIGHT" };

        /// <summary>
        /// ClearState sets this back to -1 on every panel close.
        /// </summary>
        private int LastZoneIndex = -1;

        // Members the other GameScr pieces share.
        // Layout, camera, tables and other state.
        public static int[] StoneValues;
        public static int[] ArmorUpgradePoints;
        public static int[] AccessoryUpgradePoints;
        public static int[] HelmetUpgradePoints;
        public static int[] StoneCombineCosts;
        public static int[] ArmorUpgradeCosts;
        public static int[] AccessoryUpgradeCosts;
        public static int[] HelmetUpgradeCosts;
        public static int[] UpgradeChanceCaps;
        public static int[] UpgradeBonusGold;
        public static sbyte[][] bn3;
        public static sbyte[][] QuestStepMaps;
        public static BodyPart[] BodyParts;
        public static int bT2;
        public static byte ServerDataVersion;
        public static byte ServerMapVersion;
        public static int ButtonBaseX;
        public static byte ServerSkillVersion;
        public static byte ServerItemVersion;
        /// <summary>
        /// a(bool) derives CameraX2 from CameraX by dividing by TileMap.TileSize, then steps one
        /// column further left and floors the result at 0, so the drawn tile window starts one
        /// column before the camera.
        /// </summary>
        public static int CameraX2;
        /// <summary>
        /// Pixel x of the view's left edge. a(bool) clamps it to 24 first and to maxCameraX second,
        /// so on a map narrower than the screen, where maxCameraX is below 24, the maxCameraX bound
        /// wins.
        /// </summary>
        public static int CameraX;
        public static int CameraY2;
        public static int CameraY;
        /// <summary>
        /// ShowAttackCommand and ShowDefendCommand act only for values 1 to 4. ClearState, K and
        /// OpenOwnPanel all put it back to 0.
        /// </summary>
        public static int FocusDepth;
        public static int AnimationFrame;
        /// <summary>
        /// m() fills this with Counters entries placed at each entry's own first short, not at read
        /// order, so the array length is the record count and an id at or above that count throws
        /// inside m()'s try, which leaves the later entries unset.
        /// </summary>
        public static object[] ChatBoxes;
        /// <summary>
        /// a(bool) makes this the screen width minus 50 on canvases wider than 176; a 240-wide
        /// canvas gives 190, while a 176-wide one keeps the full 176.
        /// </summary>
        public static int ChatBoxWidth;
        /// <summary>
        /// a(bool) measures this from the full canvas height, minus UiPainter.BarHeight and bT2,
        /// not from ScreenHeight.
        /// </summary>
        public static int ChatBoxY;
        public static int cj_Renamed_Field;
        public static int ck_Renamed_Field;
        public static int cl_Renamed_Field;
        public static int ContentX;
        public static int ContentY;
        /// <summary>
        /// On touch screens a(bool) sets this to ScreenHeight - 88, and most HUD positions it
        /// computes afterwards (ez, eF, eH, eL, eN, RetryCount, PendingDelay, eR) are offsets from
        /// it.
        /// </summary>
        public static int Counter;
        public static int eC;
        public static int eE;
        public static int eF;
        public static int[] effectState;
        public static int[] effectValue;
        public static int[] effectX;
        public static int[] effectY;
        public static int eH;
        public static int eI;
        public static int eK;
        public static int eL;
        public static int eM;
        public static int eN;
        /// <summary>
        /// c(byte[]) replaces this with an array of the same length, so it must already be
        /// allocated before the first call.
        /// </summary>
        public static Skill[] EquippedSkills;
        public static int eR;
        public static int eS;
        /// <summary>
        /// Experience per level. b(int) adds up a prefix of this table, and a(long, bool) subtracts
        /// entries in turn to find the level.
        /// </summary>
        public static long[] exps;
        public static int ey;
        public static int ez;
        public static int HalfScreenHeight;
        /// <summary>
        /// a(bool) sets this to CameraY2 + TilesDownView and then caps it at TileMap.height - 1.
        /// </summary>
        public static int height;
        public static HitValue[] hitValues;
        /// <summary>
        /// Set once by gI(). a(bool) is static but passes this to ChatScreen as its callback, so
        /// gI() has to run before a(bool).
        /// </summary>
        public static GameScr instance;
        public static short[] ItemCodes;
        public static int itemPickupState;
        public static int[] labelColors;
        public static int[] labelOffset;
        public static string[] labels;
        public static int[] labelState;
        public static int[] labelTimer;
        public static int[] labelX;
        public static int[] labelY;
        /// <summary>
        /// Largest camera x, (TileMap.width - 1) * TileSize - ScreenWidth. With a 50-tile map,
        /// 24-pixel tiles and a 240-wide screen this is 49 * 24 - 240 = 936.
        /// </summary>
        public static int maxCameraX;
        /// <summary>
        /// Worked like maxCameraX, then raised by 60 on large touch screens so the camera can
        /// scroll further down there.
        /// </summary>
        public static int maxCameraY;
        public static int nHP;
        public static int nMP;
        public static int nTTV;
        public static int nTTX;
        public static int nTV;
        public static int nTX;
        public static int PendingDelay;
        public static int[] ReceivedCounts;
        public static int[] ReceivedValues;
        public static int RetryCount;
        public static int Rows;
        public static int ShakeStep;
        public static int ShakeTime;
        public static int sidePanelX;
        public static int sidePanelY;
        /// <summary>
        /// A sixth of the screen width. a(bool) moves the camera this far ahead of the character in
        /// the direction of moveLR.
        /// </summary>
        public static int SixthScreenWidth;
        /// <summary>
        /// a(bool) sizes SlotOffsetsX and SlotOffsetsY from this array's length, and a(byte[])
        /// keeps that length, so it must be allocated before either runs.
        /// </summary>
        public static Skill[] SkillList;
        /// <summary>
        /// a(bool) sets SkillTargetX and SkillTargetY to the camera target before clamping, so they
        /// can lie outside the range CameraX and CameraY are held to.
        /// </summary>
        public static int SkillTargetX;
        public static int SkillTargetY;
        public static NamedValue[] skillTemplates;
        public static int slotBaseX;
        /// <summary>
        /// Offset of each skill slot from slotBaseX. On touch screens the slots form one row 30
        /// pixels apart; on key devices they form one column 25 pixels apart.
        /// </summary>
        public static int[] SlotOffsetsX;
        public static int[] SlotOffsetsY;
        /// <summary>
        /// Tiles drawn across, two more than fit the screen, plus one more when the screen width is
        /// not a multiple of 24.
        /// </summary>
        public static int TilesAcrossView;
        public static int TilesDownView;
        public static int TwoThirdsHeight;
        public static int W_Renamed_Field;
        /// <summary>
        /// a(bool) sets this to CameraX2 + TilesAcrossView, the column after the last drawn one.
        /// </summary>
        public static int width;
        public ElementVector<BossLink> ad2 = new ElementVector<BossLink>();
        public int FlipTicketCount;
        public int AreaHeight;
        public string TradePartnerName;
        public string TradeReceivedText;
        public int TimeLeftSeconds;
        /// <summary>
        /// ResetScreen and ClearState both put this and PartnerTradeStage back to 0.
        /// </summary>
        public long OwnTradeStage;
        public int TimeLeftStart;
        public long PartnerTradeStage;
        /// <summary>
        /// While IsTradeWindowOpen is set, ClearState adds this amount back to the character's xu
        /// when it is positive, and ResetScreen sets it to 0 for the next session.
        /// </summary>
        public long OwnTradeXu;
        public long CardFlipTime;
        public int PartnerTradeXu;
        public long TradeConfirmTime;
        public int LastYenGain;
        public int MysteryQuestType;
        public string[] CardAmounts;
        /// <summary>
        /// StartBattle fills five positions here on tab 5 only, and ClearState sets both arrays to
        /// null, so any reader has to allow for null.
        /// </summary>
        public int[] buttonXs;
        public int[] buttonYs;
        public int camAccelX;
        public int camAccelY;
        public int camVelX;
        public int camVelY;
        /// <summary>
        /// ShowChoiceScreen copies this into TabIndex after ClearState has set TabIndex to 0, which
        /// is how the quest panel reopens on the tab it was last on.
        /// </summary>
        public int QuestTabIndex;
        public ElementVector<string> ChatLines;
        public int ClickSize;
        public int ClickX;
        public int ClickY;
        public int cornerRightX;
        public int cornerWidthLeft;
        public int cornerWidthRight;
        public int CountdownSeconds;
        public string CountdownText;
        public mFont DefaultFont;
        public int DetailY;
        public string DialogBody;
        public int DialogCount;
        public string DialogHeading;
        public string DialogNote;
        public long DialogStartTime;
        public int[] dN2;
        public int eA2;
        public int eB2;
        public int eC2;
        public int ElapsedTicks;
        /// <summary>
        /// Five slots allocated here; b(byte[]) replaces the whole array with a new five-slot one.
        /// </summary>
        public Skill[] em;
        public byte[] EquippedSkillIds;
        public int ez2;
        public int frameIndex;
        public int[] fX2 = { -1, -1 };
        public int[] fY2 = { -1, -1 };
        public string HideLabel;
        public int hitPoints;
        public string hq;
        public int ImageBoxHeight;
        public int ImageBoxWidth;
        public int ImageBoxX;
        public int ImageBoxY;
        /// <summary>
        /// When this field has focus, keyPressed sends the key to it before the base screen handles
        /// the same key.
        /// </summary>
        public TField InputField;
        public long lastSkillRequestTime;
        public long LastTick;
        public long LastTickMs;
        public int layoutGap;
        public int layoutHeight;
        public int layoutLeftX;
        public int layoutPadding;
        public int layoutRightX;
        public int layoutTopY;
        public string LinkUrl;
        /// <summary>
        /// Six slots, each starting at -1.
        /// </summary>
        public sbyte[] MagicCodeBuffer;
        public int MapMode;
        public int PageIndex;
        public int PanelHeight2;
        public int PanelLeft;
        public int PanelSpan;
        public int PanelTop;
        public int PanelWidth;
        public int PanelX2;
        public int PanelY2;
        public string PendingText;
        public int ProgressBarY;
        public string ProgressFraction;
        public int ProgressPercent;
        public string[] PromptLines;
        public string[] PromptOptions;
        public string RemainingTimeText;
        public int SelectedIndex;
        public byte[] SkillIds;
        public int SortByLevel;
        public int SortByName;
        public int SortByValue;
        public string Subtitle;

        // Item lists and the items being worked on.
        public static Item[] A2_Renamed_Field;
        /// <summary>
        /// ClearState writes these back to the bag only while IsMenuOpen or IsPanelOpen is set;
        /// with IsBagOpen alone the slots are emptied and the items are not written back.
        /// </summary>
        public static Item[] aA_Renamed_Field;
        /// <summary>
        /// ResetScreen allocates twelve fresh slots for each session. ClearState writes each held
        /// item back to the bag slot named by its index.
        /// </summary>
        public static Item[] OwnTradeItems;
        /// <summary>
        /// Twelve slots from ResetScreen. ClearState empties them without writing anything into the
        /// bag.
        /// </summary>
        public static Item[] PartnerTradeItems;
        public static ItemStand[] StallListings;
        /// <summary>
        /// Returned to the bag by ClearState while IsAddingItems is set, together with
        /// UpgradeMaterials.
        /// </summary>
        public static Item UpgradeItem;
        public static Item aI_Renamed_Field;
        public static ItemGroup2 Animation;
        public static Item[] ArmorItems2;
        public static Item[] ArmorItems;
        public static Item[] EquipmentShopItems;
        public static Item[] JewelShopItems;
        /// <summary>
        /// Returned to the bag by ClearState while IsListOpen or IsAlertOpen is set.
        /// </summary>
        public static Item[] CombineItems;
        public static Item[] UpgradeMaterials;
        public static Item[] BagTabOneItems;
        public static Item[] BagTabTwoItems;
        public static Item[] BeltItems;
        public static Item[] BootItems;
        public static Item[] CapeItems;
        /// <summary>
        /// Returned to the bag by ClearState only while IsStallFormOpen is set.
        /// </summary>
        public static Item CraftItem;
        public static Item[] CraftItems;
        public static Item[] EffectItems;
        public static Item[] EventItems;
        public static Item[] FashionItems;
        public static Item[] TitleItems;
        public static Item[] Inventory;
        /// <summary>
        /// Filled by k() from the nj_effect record; it becomes null when that read fails.
        /// </summary>
        public static ItemGroup2[] ItemImages;
        /// <summary>
        /// Filled by l() from the nj_arrow record, in the same layout as ItemImages.
        /// </summary>
        public static ItemGroup2[] Arrows;
        public static Image MaImage;
        public static Item[] M2_Renamed_Field;
        public static Item[] MaterialItems;
        public static Item[] MountItems2;
        public static Item[] MountItems;
        public static Item[] PetItems2;
        public static Item[] PetItems;
        public static Item[] TradeItems;
        public static Item[] x2_Renamed_Field;
        public ElementVector<ListItem> ChatMessages;

        // Panel and state flags.
        public static bool IsStallFormOpen;
        public static bool IsFriendListOpen;
        public static bool IsCharPanelOpen;
        /// <summary>
        /// In this code only ResetScreen sets this. While it is set, ClearState returns the trade
        /// items and xu and sends op57 once, and then clears it.
        /// </summary>
        public static bool IsTradeWindowOpen;
        public static bool bi2;
        public static bool bX_Renamed_Field;
        public static bool CombineXuOnly;
        public static bool ShowOnlineOnly;
        public static bool cN_Renamed_Field;
        public static bool IsQuestPanelOpen;
        public static bool IsPartyListOpen;
        public static bool IsNearbyListOpen;
        public static bool IsEnemyListOpen;
        /// <summary>
        /// ClearState hides the skill bar on key devices only, so on touch screens it keeps its
        /// state across panel closes.
        /// </summary>
        public static bool SkillBarVisible;
        public static bool cW_Renamed_Field;
        public static bool cX_Renamed_Field;
        public static bool cY_Renamed_Field;
        public static bool cZ_Renamed_Field;
        public static bool da_Renamed_Field;
        public static bool db_Renamed_Field;
        public static bool dc_Renamed_Field;
        public static bool dd_Renamed_Field;
        public static bool de_Renamed_Field;
        public static bool df_Renamed_Field;
        public static bool dg_Renamed_Field;
        public static bool IsAlertOpen;
        public static bool IsListMenuOpen;
        public static bool IsMenuOpen;
        public static bool IsPanelOpen;
        public bool aE2;
        public bool aL_Renamed_Field;
        public bool SkipPlayerMenu;
        public bool cL_Renamed_Field;
        public static bool IsDuelListOpen;
        public static bool DialogVisible;
        public bool isAutoAttacking;
        public static bool IsDialogOpen;
        public bool IsSkillPanelOpen;
        public bool IsSwitching;
        /// <summary>
        /// Each panel opener sets this after its ClearState call, and ClearState clears it again.
        /// </summary>
        public bool IsTradeDialogReady;
        public bool UseSecondSlot;

        // Images.
        public static Image AnalogBaseImage;
        public static Image AnalogStickImage;
        public static Image ArrowImage;
        public static Image ArrowPressedImage;
        /// <summary>
        /// The constructor copies whatever this holds at that moment into LeftCommand.Icon on large
        /// touch screens; setting this field later does not reach the command.
        /// </summary>
        public static Image BackgroundImage;
        public static Image bC1;
        public static Image bD1;
        public static Image ProjectileImage;
        public static Image bS_Renamed_Field;
        public static Image bT_Renamed_Field;
        public static Image bU_Renamed_Field;
        public static Image ButtonImage;
        public static Image ButtonPressedImage;
        public static Image bV_Renamed_Field;
        public static Image ChatImage;
        public static Image CursorImage;
        public static Image EffectImage10;
        public static Image EffectImage132;
        public static Image EffectImage6;
        public static Image EffectImage99;
        public static Image EffectImage9;
        public static Image EggImage;
        public static Image EyeImage;
        public static Image FireImage;
        public static Image FrameImage;
        public static Image HeaderImage;
        public static Image LeftButtonFocusImage;
        public static Image LeftButtonImage;
        public static Image MapBorderImage;
        public static Image RightImage;
        public static Image RightPressedImage;
        public static Image SelectorImage;
        public static Image skillBarFrame;
        public static Image TextFieldImage;
        public static Image TopBarImage;
        public static Image TransparentImage;
        public Image bQ_Renamed_Field;
        public Image[] cornerImages;
        public Image dT;
        public Image[] ff;

        // Soft-key commands.
        public static Command gz;
        public Command BackCommand;
        public Command buyHpCommand;
        public Command buyItemCommand;
        public Command InfoTabCommand;
        public Command CancelCommand;
        public Command FocusCommand;
        public Command centerCommand;
        public Command ReviveCommand;
        public Command CloseCommand;
        public Command ConfirmCommand2;
        public Command ConfirmCommand;
        public Command BagTabCommand;
        public Command SkillsTabCommand;
        public Command PointsTabCommand;
        public Command GearTabCommand;
        public Command ep;
        public Command eq;
        public Command er;
        public Command ffE;
        public Command ffG;
        public Command ffH;
        public Command ffJ;
        public Command ffK;
        public Command ffR;
        public Command fL;
        public Command fM;
        public Command fN;
        public Command fO;
        public Command fW;
        public Command fx;
        public Command fy;
        public Command fY;
        public Command fz;
        public Command gb;
        public Command gc;
        public Command gd;
        public Command ge;
        public Command dropCommand;
        public Command LeftCommand2;
        public Command LeftCommand;
        public Command leftCommand;
        public Command MenuCommand;
        public Command RightCommand;
        public Command SelectCommand;
        public Command SpecialCommand;
        public Command splitCommand;
        public Command thirdCommand;
        public Command useCommand;
        public Command useItemCommand;

        /// <summary>
        /// Builds every soft-key command, each pairing a caption with a fixed action id, and places
        /// the left and focus keys. On touch screens most confirm-type commands use the caption
        /// CString.T; on key devices the caption is empty, and the id is the same either way. When
        /// it finishes, left and right match the defaults ClearState restores.
        /// </summary>
        public GameScr()
        {
            // ReviveCommand is the center key shown after a reset while the player is dead or in state 14 or
            // 5, as set in ClearState.
            ReviveCommand = new Command(CString.fY[0], 11038);
            AreaHeight = 30;
            MapMode = 0;
            PendingText = string.Empty;
            DefaultFont = mFont.Tahoma7BYellow;
            MagicCodeBuffer = new sbyte[] { -1, -1, -1, -1, -1, -1 };
            dN2 = new int[2];
            em = new Skill[5];
            SelectedIndex = 0;
            ChatMessages = new ElementVector<ListItem>();
            hq = string.Empty;
            // Only small canvases, 128 wide or at most 208 tall, change CellSize here. StartBattle
            // uses it to space the fifth tab-5 button, which with a CellSize of 20 lands 27 pixels
            // to the right of the first.
            if (CCanvas.ScreenWidth == 128 || CCanvas.ScreenHeight <= 208)
            {
                CellSize = 20;
            }

            er = new Command(CString.bf, 11002);
            eq = new Command(CString.cV, 11003);
            // The caption depends on the device: CString.T with pointer events, empty text
            // without.
            ge = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11004);
            gd = new Command(CString.ap, 11005);
            ep = new Command(CString.cV, 11006);
            gc = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11007);
            gb = new Command(CString.ap, 11008);
            SelectCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11009);
            CancelCommand = new Command(CString.ap, 11010);
            fY = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11011);
            ConfirmCommand2 = new Command(CString.ap, 11012);
            fW = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11013);
            MenuCommand = new Command(CString.ap, 11014);
            buyHpCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11015);
            buyItemCommand = new Command(CString.ap, 11016);
            RightCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11017);
            useItemCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 13001);
            LeftCommand2 = new Command(CString.ap, 11018);
            ffR = new Command(CString.ap, 13002);
            fM = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11019);
            fL = new Command(CString.ap, 11020);
            ffJ = new Command(CString.ap, 14022);
            ffK = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 14023);
            fO = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 14018);
            fN = new Command(CString.ap, 14019);
            ReturnCommand = new Command(CString.D, 11021);
            ConfirmCommand3 = new Command(CString.bs, 11022);
            ActionCommand = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11023);
            splitCommand = new Command(CString.ab, 11024);
            dropCommand = new Command(CString.ac, 110244);
            gz = new Command(CString.D, 11025);
            useCommand = new Command(CString.Z, 11026);
            CancelCommand2 = new Command(CString.aa, 110221);
            ffH = new Command(CString.bs, 11027);
            ffG = new Command(CString.bs, 11028);
            centerCommand = new Command(CString.bs, 11029);
            ffE = new Command(CCanvas.HasPointerEvents ? CString.T : string.Empty, 11030);
            new Command(CString.bI, 11021);
            LeftCommand = new Command(CString.v, 11000);
            FocusCommand = new Command("Focus", 11001);
            fx = new Command(CString.cO, 11032);
            fy = new Command(CString.bf, 11033);
            fz = new Command(CString.ag, 11034);
            leftCommand = new Command(CString.ag, 14014);
            CloseCommand = new Command(CString.ag, 11035);
            ConfirmCommand = new Command(CString.aj, 11036);
            thirdCommand = new Command(CString.ag, 11037);
            new Command("240", 110381);
            new Command("360", 1103911);
            new Command("Toàn Map", 110401);
            // On touch layouts with h set, the left key becomes an icon near the top-right corner,
            // or bottom-centre when i is set, and FocusCommand is placed at the screen's far corner.
            if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen)
            {
                // These positions read ScreenWidth and ScreenHeight as they are when the
                // constructor runs. a(bool) recomputes those values later but never moves these
                // commands. On a 480-wide screen the left key sits at x 345.
                LeftCommand.X = ScreenWidth - 135;
                LeftCommand.Y = 6;
                LeftCommand.Icon = BackgroundImage;
                FocusCommand.X = ScreenWidth;
                FocusCommand.Y = ScreenHeight;
                if (CCanvas.IsSmallScreen)
                {
                    // On small screens the key goes 38 pixels left of the centre and 34 above the
                    // bottom; a 320 by 480 screen puts it at 122, 446.
                    LeftCommand.X = (ScreenWidth / 2) - 38;
                    LeftCommand.Y = ScreenHeight - 34;
                }
            }

            // The icon is loaded on every device after the position block, so touch and key
            // layouts share it.
            FocusCommand.Icon = CCanvas.loadImage("/u/fc.png");
            // These match the defaults ClearState sets, so a fresh screen and a closed panel show
            // the same keys.
            left = LeftCommand;
            right = FocusCommand;
        }

        /// <summary>
        /// ShowItemInfo stays set only on a touch screen at least 320 wide that is not in either of the two
        /// tab states listed. While a blocking dialog is up, the right key is always forced to
        /// ReturnCommand.
        /// </summary>
        private void UpdateFrame()
        {
            // Once reduced, the test is: no pointer, or width under 320, or the character panel on
            // a tab above 0, or a step active on tab 0. A 360-wide touch screen with the character
            // panel on tab 0 leaves ShowItemInfo as it was. This method only ever clears the flag.
            if (!CCanvas.HasPointerEvents || (CCanvas.HasPointerEvents && (CCanvas.ScreenWidth < 320 || ((IsCharPanelOpen && TabIndex > 0) || (IsStepActive && TabIndex == 0))))
            )
            {
                ShowItemInfo = false;
            }

            // Cleared on every frame update before either branch, so anything that sets it must do
            // so after this runs.
            cL_Renamed_Field = false;
            if (HasBlockingDialog())
            {
                BuildSoftKeys();
                // Assigned after BuildSoftKeys, so ReturnCommand is what remains whatever
                // BuildSoftKeys put into right.
                right = ReturnCommand;
                return;
            }

            UpdateSoftKeys();
        }

        private void ShowAttackCommand()
        {
            // The attack prompt appears for FocusDepth values 1 to 4, or always on touch screens. The
            // defend prompt below needs 1 to 4 on every device.
            if ((FocusDepth > 0 && FocusDepth <= 4) || CCanvas.HasPointerEvents)
            {
                CCanvas.InputDialog.Show(CString.er, ep, 1);
            }
        }

        private void ShowDefendCommand()
        {
            // Unlike the attack prompt, touch screens get no exception here; a FocusDepth of 0
            // shows nothing on any device.
            if (FocusDepth > 0 && FocusDepth <= 4)
            {
                CCanvas.InputDialog.Show(CString.er, eq, 1);
            }
        }

        private void ShowDialogCommand()
        {
            // ShowLeaveScreen is the method here that sets IsFriendListOpen, and ClearState clears
            // it.
            if (IsFriendListOpen)
            {
                CCanvas.InputDialog.Show(CString.bF, er, 0);
            }
        }

        private void StartBattle()
        {
            // The flag is set before UpdateSoftKeys, so the keys are built for the open character
            // panel.
            IsCharPanelOpen = true;
            SetPopupBounds(175, 200);
            UpdateSoftKeys();
            // Op93 is sent only on tab 3, and only when CurrentPlayer shares the local player's
            // playerId.
            if (TabIndex == 3 && CurrentPlayer.playerId == Char.myChar().playerId)
            {
                GameService.GetInstance().SendStringAndByteOp93(CurrentPlayer.name, 0);
            }

            // Tab 5 lays out a two-by-two grid plus a fifth button, counted from the popup origin
            // after SetPopupBounds. With PopupX 10 and PopupY 20: ContentX 15 and ContentY 55,
            // buttons at (20,90), (20,125), (146,90), (146,125), and the fifth at (20 + CellSize +
            // 7, 85).
            if (TabIndex == 5)
            {
                buttonXs = new int[5];
                buttonYs = new int[5];
                ContentX = PopupX + 5;
                ContentY = PopupY + 35;
                buttonXs[0] = ContentX + 5;
                buttonYs[0] = ContentY + 35;
                buttonXs[1] = ContentX + 5;
                buttonYs[1] = ContentY + 70;
                buttonXs[2] = ContentX + 131;
                buttonYs[2] = ContentY + 35;
                buttonXs[3] = ContentX + 131;
                buttonYs[3] = ContentY + 70;
                buttonXs[4] = buttonXs[0] + CellSize + 7;
                buttonYs[4] = buttonYs[0] - 5;
            }

            // A new right key with id 11060 is created on every call, after UpdateSoftKeys, so it
            // replaces whatever right key that call chose.
            right = new Command(CString.bI, 11060);
        }

        private void doBanThan()
        {
            // The scroll and skill panels are reset before the menu opens, so a tab chosen from it
            // starts at the top.
            Scroller.Reset();
            SkillPanel.Reset();
            cL_Renamed_Field = false;
            // Five of the six entries are kept in fields and replaced with new objects on every
            // call; the sixth entry is made inline.
            BagTabCommand = new Command(CString.ck[0], 1100011);
            SkillsTabCommand = new Command(CString.ck[1], 1100012);
            PointsTabCommand = new Command(CString.ck[2], 1100013);
            InfoTabCommand = new Command(CString.ck[3], 1100014);
            GearTabCommand = new Command(CString.ck[4], 1100015);
            var commands = new ElementVector<Command>();
            commands.addElement(BagTabCommand);
            commands.addElement(SkillsTabCommand);
            commands.addElement(PointsTabCommand);
            commands.addElement(InfoTabCommand);
            commands.addElement(GearTabCommand);
            commands.addElement(new Command(CString.ck[5], 1100016));
            CCanvas.MenuScreen.Open(commands);
        }

        private static void doTongHop()
        {
            var commands = new ElementVector<Command>();
            // The first entry uses id 110002, the same id as the left key ShowChoiceScreen sets.
            commands.addElement(new Command(CString.gm[0], 110002));
            commands.addElement(new Command(CString.gm[1], 1100032));
            commands.addElement(new Command(CString.gm[2], 1100033));
            commands.addElement(new Command(CString.e, 1100034));
            // Only this entry has an explicit listener, the one LoginScr.b() returns, with id
            // 1004.
            commands.addElement(new Command(CString.R, LoginScr.b(), 1004, null));
            CCanvas.MenuScreen.Open(commands);
        }

        private static void doMenu()
        {
            var commands = new ElementVector<Command>();
            // The extra first entry appears only from level 3 and only while AccountData.b() is
            // true; otherwise the menu has seven entries.
            if (Char.myChar().level >= 3 && AccountData.b())
            {
                commands.addElement(new Command("Xác thực tài khoản", 1100181));
            }

            commands.addElement(new Command(CString.dI[1], 110001));
            commands.addElement(new Command(CString.dI[3], 110003));
            commands.addElement(new Command(CString.dI[6], 110006));
            commands.addElement(new Command(CString.dI[18], 110018));
            commands.addElement(new Command("Tự sát", 110020));
            commands.addElement(new Command(CString.dI[16], 110016));
            commands.addElement(new Command(CString.dI[4], 110004));
            CCanvas.MenuScreen.Open(commands);
        }

        private void ShowChoiceScreen()
        {
            // ClearState sets TabIndex to 0, so QuestTabIndex must be copied after it, never
            // before.
            ClearState();
            IsQuestPanelOpen = true;
            TabIndex = QuestTabIndex;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.dI[2], 110002);
            center = new Command(CString.ce, 110019);
        }

        private void ShowTradeScreen()
        {
            ClearState();
            // Set before RefreshPartyCommands, which returns at once unless IsNearbyListOpen is
            // set.
            IsNearbyListOpen = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            // The request goes out after the soft keys are in place; RefreshPartyCommands then
            // works from whatever NearbyPlayers holds at that moment.
            GameService.GetInstance().SendEmptyOpMinus77();
            RefreshPartyCommands();
        }

        private void ShowItemScreen()
        {
            ClearState();
            // ClearState has set CursorRow to -1 but leaves ActiveCharIndex unchanged, so the
            // previous target picks the row here; an index of 0 or below gives row 0 and becomes
            // -1.
            if (ActiveCharIndex > 0)
            {
                CursorRow = Char.d(ActiveCharIndex);
            }
            else
            {
                CursorRow = 0;
                ActiveCharIndex = -1;
            }

            HasTarget = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
        }

        private void ShowPartyScreen()
        {
            ClearState();
            // Set before RefreshTradeCommands, which does nothing unless IsPartyListOpen is set.
            IsPartyListOpen = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            RefreshTradeCommands();
        }

        public void ShowRequestScreen()
        {
            ClearState();
            IsTransitioning = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            // ClearState may have made ReviveCommand the center key; clearing it here means these
            // list screens show no revive key even for a dead player.
            left = center = null;
            CursorRow = 0;
        }

        public void ShowInviteScreen()
        {
            ClearState();
            IsDuelListOpen = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = center = null;
            CursorRow = 0;
        }

        private void ShowLeaveScreen()
        {
            ClearState();
            IsFriendListOpen = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.bh, 11044);
            // This also removes any ReviveCommand that ClearState placed in the center.
            center = null;
            CursorRow = 0;
            // The list request goes out only after the screen state and keys are set.
            GameService.GetInstance().SendEmptyOpMinus85();
        }

        private void ShowDisbandScreen()
        {
            ClearState();
            IsEnemyListOpen = true;
            IsTradeDialogReady = true;
            SetPopupBounds(175, 200);
            right = ReturnCommand;
            left = new Command(CString.bh, 14017);
            center = null;
            CursorRow = 0;
            // This sends the op -84 request, the counterpart of the op -85 request ShowLeaveScreen
            // sends.
            GameService.GetInstance().SendEmptyOpMinus84();
        }

        /// <summary>
        /// This runs only while the screen opened by ShowTradeScreen (IsNearbyListOpen) is up. The center key is
        /// offered only when the cursor is on a valid row whose member name differs from the local
        /// player's.
        /// </summary>
        public void RefreshPartyCommands()
        {
            if (!IsNearbyListOpen)
            {
                return;
            }

            // Both keys are cleared first, so center stays empty unless the checks below find a
            // valid row.
            left = center = null;
            left = new Command(CString.v, 11045);
            // With three nearby players, a CursorRow of 3 or -1 returns here, leaving only the
            // left key.
            if (NearbyPlayers.size() <= 0 || CursorRow < 0 || CursorRow >= NearbyPlayers.size())
            {
                return;
            }

            PartyMember member = NearbyPlayers.elementAt(CursorRow);
            // A null entry, or one whose name equals the local character's, gets no center key.
            if (member != null && !Char.myChar().name.Equals(member.Name))
            {
                center = new Command(CString.bs, 11046);
            }
        }

        /// <summary>
        /// This runs only under IsPartyListOpen. It always resets the cursor to row 0. An empty list gets
        /// command 11047, and otherwise the first entry's a2, compared against the local playerId, picks
        /// between the two left commands.
        /// </summary>
        public void RefreshTradeCommands()
        {
            if (!IsPartyListOpen)
            {
                return;
            }

            left = center = null;
            // The cursor goes back to the top each time the keys are rebuilt.
            CursorRow = 0;
            if (BagItems.size() == 0)
            {
                center = null;
                left = new Command(CString.v, 11047);
                return;
            }

            PartyMember leader;
            // Only the first entry decides the key: when its CharId is the local playerId, the
            // left command is 11070 and carries that entry as its extra argument, otherwise it is
            // 11071.
            if ((leader = BagItems.firstElement()).CharId == Char.myChar().playerId)
            {
                left = new Command(CString.gc, 11070, leader);
            }
            else
            {
                left = new Command(CString.gb, 11071);
            }
        }

        private static void ShowMapIfNeeded()
        {
            // MapScr opens for any SignedDirection other than 1.
            if (TileMap.SignedDirection != 1)
            {
                MapScr.b().show();
            }
        }

        public void a(Message mss)
        {
            // Unlike the panel openers, this does not call ClearState before it sets its flag and
            // keys.
            Notice.Reset();
            try
            {
                // A count byte, then a value byte and a count byte for each entry. If a read
                // throws partway, the error is logged and the arrays keep what was read, with
                // zeros after; the popup opens anyway.
                ReceivedValues = new int[mss.reader().readByte()];
                ReceivedCounts = new int[ReceivedValues.Length];
                for (int i = 0; i < ReceivedValues.Length; i++)
                {
                    ReceivedValues[i] = mss.reader().readByte();
                    ReceivedCounts[i] = mss.reader().readByte();
                }
            }
            catch (Exception ex)
            {
                SupportClass.WriteStackTrace(ex);
            }

            IsAwaitingReply = true;
            select = TileMap.SignedCounter;
            SetPopupBounds(175, 200);
            // Left and center both use id 11067, and the center caption is empty, so both keys
            // lead to the same action.
            left = new Command(CString.bs, 11067);
            center = new Command(string.Empty, 11067);
            right = ReturnCommand;
        }

        public void ResetScreen()
        {
            try
            {
                // ClearState must run before IsTradeWindowOpen is set. This way the old session's items are
                // returned first, and the next ClearState returns this session's twelve-slot
                // offers and sends op57.
                ClearState();
                tradeText = string.Empty;
                OwnTradeStage = 0;
                // Both stages and both xu amounts start from 0 for the new session.
                OwnTradeStage = PartnerTradeStage = OwnTradeXu = PartnerTradeXu = 0;
                IsTradeWindowOpen = true;
                // New arrays on every call. ClearState above has already emptied the previous
                // ones.
                OwnTradeItems = new Item[12];
                PartnerTradeItems = new Item[12];
                TabIndex = 0;
                SetPopupBounds(175, 200);
                right = ReturnCommand;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recomputes the screen layout from the canvas: view height, camera, visible tile window,
        /// mini view, HUD offsets and skill-slot positions. It reads TileMap's size, Char.myChar(),
        /// SkillList and instance, so all of them must be set first.
        /// </summary>
        public static void a(bool fullScreen)
        {
            ScreenWidth = CCanvas.ScreenWidth;
            // bT2 is taken off the canvas height below: 36 on key devices, 39 on touch screens
            // that are not large, and 8 on large touch screens.
            if (!CCanvas.HasPointerEvents || !CCanvas.IsLargeScreen)
            {
                bT2 = 36;
                if (CCanvas.HasPointerEvents)
                {
                    bT2 += 3;
                }
            }
            else
            {
                bT2 = 8;
            }

            // A key device with a 320-tall canvas gets 320 - 36 - 20 = 264. fullScreen or a large
            // touch screen uses the whole canvas, and a 160-tall canvas gets 150 in every case
            // because that check comes last.
            ScreenHeight = CCanvas.ScreenHeight - bT2 - 20;
            if (fullScreen)
            {
                ScreenHeight = CCanvas.ScreenHeight;
            }

            if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen)
            {
                ScreenHeight = CCanvas.ScreenHeight;
            }

            if (CCanvas.ScreenHeight == 160)
            {
                ScreenHeight = 150;
            }

            ChatBoxWidth = ScreenWidth;
            if (CCanvas.ScreenWidth > 176)
            {
                ChatBoxWidth -= 50;
            }

            ChatBoxY = CCanvas.ScreenHeight - UiPainter.BarHeight - bT2;
            // Half the screen width, by shifting right one bit; it also serves as the centre for
            // the touch skill row.
            ButtonBaseX = ScreenWidth >> 1;
            HalfScreenHeight = ScreenHeight >> 1;
            TwoThirdsHeight = 2 * ScreenHeight / 3;
            SixthScreenWidth = ScreenWidth / 6;
            // Two tiles more than fit the view, plus one when the width is not a multiple of 24.
            // With 24-pixel tiles and a 250-wide screen: 250 / 24 = 10, plus 2 gives 12, and 250 %
            // 24 != 0 adds one, giving 13.
            TilesAcrossView = (ScreenWidth / TileMap.TileSize) + 2;
            TilesDownView = (ScreenHeight / TileMap.TileSize) + 2;
            if (ScreenWidth % 24 != 0)
            {
                TilesAcrossView++;
            }

            maxCameraX = (TileMap.width - 1) * TileMap.TileSize - ScreenWidth;
            maxCameraY = (TileMap.height - 1) * TileMap.TileSize - ScreenHeight;
            if (CCanvas.HasPointerEvents && CCanvas.IsLargeScreen)
            {
                maxCameraY += 60;
            }

            // The camera leads the character by a sixth of the screen in the moveLR direction.
            // With x 500, width 240 and moveLR 1: 500 - 120 + 40 = 420.
            CameraX = SkillTargetX = Char.myChar().x - ButtonBaseX + (SixthScreenWidth * Char.myChar().moveLR);
            // The character sits two thirds of the way down the view, so most of the view lies
            // above it.
            CameraY = SkillTargetY = Char.myChar().y - TwoThirdsHeight;
            if (CameraX < 24)
            {
                CameraX = 24;
            }

            if (CameraX > maxCameraX)
            {
                CameraX = maxCameraX;
            }

            if (CameraY < 0)
            {
                CameraY = 0;
            }

            if (CameraY > maxCameraY)
            {
                CameraY = maxCameraY;
            }

            // The tile column of the camera, one to its left, floored at 0.
            if ((CameraX2 = (CameraX / TileMap.TileSize) - 1) < 0)
            {
                CameraX2 = 0;
            }

            CameraY2 = CameraY / TileMap.TileSize;
            width = CameraX2 + TilesAcrossView;
            height = CameraY2 + TilesDownView;
            if (CameraY2 < 0)
            {
                CameraY2 = 0;
            }

            if (height > TileMap.height - 1)
            {
                height = TileMap.height - 1;
            }

            // The span of visible tiles, times four, capped at the map width; a 13-tile span gives
            // 52.
            if ((TileMap.ScrollLimitX = (width - CameraX2) << 2) > TileMap.width)
            {
                TileMap.ScrollLimitX = TileMap.width;
            }

            if ((TileMap.ScrollLimitY = (height - CameraY2) << 2) > TileMap.height)
            {
                TileMap.ScrollLimitY = TileMap.height;
            }

            // Starts two screen widths to the left of the character, in tiles, floored at 0;
            // MapOffsetY is then that start plus ScrollLimitX, capped at the map width.
            if ((TileMap.MapOffsetX = ((Char.myChar().x - (2 * ScreenWidth)) / TileMap.TileSize)) < 0)
            {
                TileMap.MapOffsetX = 0;
            }

            if ((TileMap.MapOffsetY = TileMap.MapOffsetX + TileMap.ScrollLimitX) > TileMap.width)
            {
                TileMap.MapOffsetY = TileMap.width;
            }

            // Same calculation as MapOffsetX, worked vertically from two screen heights above the
            // character.
            if ((TileMap.ViewOffsetX = ((Char.myChar().y - (2 * ScreenHeight)) / TileMap.TileSize)) < 0)
            {
                TileMap.ViewOffsetX = 0;
            }

            if ((TileMap.ViewOffsetY = TileMap.ViewOffsetX + TileMap.ScrollLimitY) > TileMap.height)
            {
                TileMap.ViewOffsetY = TileMap.height;
            }

            // This static method reads instance here, so it needs gI() to have run.
            ChatScreen.GetInstance().Callback = instance;
            // Puts the chat field 35 pixels above the canvas bottom, whatever its own height.
            ChatScreen.GetInstance().ChatField.y = CCanvas.ScreenHeight - 35 - ChatScreen.GetInstance().ChatField.height;
            if (!CCanvas.HasPointerEvents || !CCanvas.IsLargeScreen)
            {
                // On key devices and small touch screens the first two values follow the canvas
                // width and ChatBoxY; on large touch screens the second value is 0.
                TileMap.SetViewSize(CCanvas.ScreenWidth - 51, ChatBoxY - 4, 50, 40);
            }
            else
            {
                TileMap.SetViewSize(CCanvas.ScreenWidth - 60, 0, 60, 42);
            }

            if (CCanvas.HasPointerEvents)
            {
                Counter = ScreenHeight - 88;
                sidePanelX = ScreenWidth - 100;
                sidePanelY = 2;
                if (CCanvas.IsSmallScreen)
                {
                    sidePanelX = (ScreenWidth / 2) - 2;
                    sidePanelY = Counter + 50;
                }

                ey = 1;
                ez = Counter + 50;
                eC = 42;
                PendingDelay = Counter + 50;
                eE = ScreenWidth - 50;
                eF = Counter + 35;
                layoutIndex = 22;
                eH = Counter + 19;
                eI = ScreenWidth - 74;
                RetryCount = Counter + 13;
                eK = ScreenWidth - 85;
                eL = Counter + 50;
                eM = ScreenWidth - 37;
                eN = Counter - 1;
                // Canvases 360 or more wide shift several offsets by a few pixels and widen eC and
                // layoutIndex.
                if (CCanvas.ScreenWidth >= 360)
                {
                    eH -= 5;
                    layoutIndex += 6;
                    eC += 12;
                    eN -= 2;
                    RetryCount -= 2;
                    eI -= 2;
                    eK -= 2;
                }
            }

            // New arrays on every call, one entry per skill slot.
            SlotOffsetsX = new int[SkillList.Length];
            SlotOffsetsY = new int[SkillList.Length];

            if (CCanvas.HasPointerEvents)
            {
                if (CCanvas.IsSmallScreen)
                {
                    slotBaseX = 2;
                    eR = 55;
                }
                else
                {
                    if (CCanvas.ScreenWidth <= 320)
                    {
                        // Centres the row on ButtonBaseX. Five slots give 5 * 25 / 2 = 62, so a
                        // 480-wide screen starts at 178; at 320 wide or less it moves 15 further
                        // left, 160 - 62 - 15 = 83.
                        slotBaseX = ButtonBaseX - (SkillList.Length * 25 / 2) - 15;
                    }
                    else
                    {
                        slotBaseX = ButtonBaseX - (SkillList.Length * 25 / 2);
                    }

                    eR = Counter + 58;
                }

                eS = 5;
                for (var i = 0; i < SlotOffsetsX.Length; i++)
                {
                    // Slots are 25 + eS = 30 pixels apart, so slot 3 sits 90 from slotBaseX.
                    SlotOffsetsX[i] = i * (25 + eS);
                    SlotOffsetsY[i] = eR;
                }

                // Touch layouts stop here; the column layout below is for key devices only.
                return;
            }

            slotBaseX = 0;
            for (var i = 0; i < SlotOffsetsY.Length; i++)
            {
                SlotOffsetsX[i] = 2;
                // A vertical column 25 pixels apart; slot 2 sits at y 52.
                SlotOffsetsY[i] = 2 + (i * 25);
            }
        }

        public static void AttackNearestNpc()
        {
            NonPlayerCharacter npc = instance.getNPCNear(13);
            if (npc != null)
            {
                // The character moves when either axis is within 150 pixels, to a point 150 to one
                // side: an NPC at x 400 sends it to 250, and one at x 100 sends it to 250 as well.
                if (Math.Abs(npc.x - Char.myChar().x) <= 150 || Math.Abs(npc.y - Char.myChar().y) <= 150)
                {
                    Char.myChar().moveTo(npc.x > 150 ? npc.x - 150 : npc.x + 150, npc.y);
                }
            }

            // Op36 goes out whether or not an NPC was found.
            GameService.GetInstance().SendEmptyOp36();
        }

        private static bool CanUseSkill()
        {
            // The MP check comes first, so a skill lacking MP shows CString.dZ even if it would
            // fail the later checks.
            if (Char.myChar().actSkill != null && Char.myChar().mp < Char.myChar().actSkill.mpUse)
            {
                ScrollBanner.Show(CString.dZ);
                if (Char.tuSatHetMP)
                {
                    AttackNearestNpc();
                }

                return false;
            }

            if (Char.myChar().actSkill != null)
            {
                // Passes when the skill has no level cap or has a level other than 0; with lvMax 5
                // and level 0 the code falls through to CString.fM. A null actSkill also ends
                // there.
                if (Char.myChar().actSkill.info.lvMax <= 0 || Char.myChar().actSkill.level != 0)
                {
                    // Even a usable skill is refused while body slot 1 is empty.
                    if (Char.myChar().itemBodys[1] == null)
                    {
                        chatAlone(CString.fN);
                        return false;
                    }

                    return true;
                }
            }

            chatAlone(CString.fM);
            return false;
        }

        /// <summary>
        /// Closes every panel: it writes items the open panels hold back into their bag slots,
        /// returns trade xu, sends op57 for a trade window, clears all panel flags, and restores
        /// the default keys, tab, cursor and scroller. Openers call it before setting their own
        /// flag, because it clears every flag.
        /// </summary>
        public void ClearState()
        {
            // With no bag, nothing is written back and the held arrays keep their items, but every
            // flag below is still cleared.
            if (Char.myChar().bagItems != null)
            {
                int i;
                if (IsListOpen || IsAlertOpen)
                {
                    if (CombineItems != null)
                    {
                        for (i = 0; i < CombineItems.Length; i++)
                        {
                            if (CombineItems[i] != null)
                            {
                                // Each item goes back to the slot its own index names, replacing
                                // whatever that slot holds; if two held items share an index, the
                                // later one ends up in the slot.
                                Char.myChar().bagItems[CombineItems[i].index] = CombineItems[i];
                                CombineItems[i] = null;
                            }
                        }
                    }
                }

                if (IsAddingItems)
                {
                    if (UpgradeItem != null)
                    {
                        Char.myChar().bagItems[UpgradeItem.index] = UpgradeItem;
                        UpgradeItem = null;
                    }

                    if (UpgradeMaterials != null)
                    {
                        for (i = 0; i < UpgradeMaterials.Length; i++)
                        {
                            if (UpgradeMaterials[i] != null)
                            {
                                Char.myChar().bagItems[UpgradeMaterials[i].index] = UpgradeMaterials[i];
                                UpgradeMaterials[i] = null;
                            }
                        }
                    }
                }

                if (IsStallFormOpen && CraftItem != null)
                {
                    Char.myChar().bagItems[CraftItem.index] = CraftItem;
                    CraftItem = null;
                }

                if (IsFilterOpen && CraftIngredients != null)
                {
                    for (i = 0; i < CraftIngredients.Length; i++)
                    {
                        if (CraftIngredients[i] != null)
                        {
                            Char.myChar().bagItems[CraftIngredients[i].index] = CraftIngredients[i];
                            CraftIngredients[i] = null;
                        }
                    }
                }

                if (IsBagOpen || IsPanelOpen || IsMenuOpen)
                {
                    if (aI_Renamed_Field != null)
                    {
                        Char.myChar().bagItems[aI_Renamed_Field.index] = aI_Renamed_Field;
                        aI_Renamed_Field = null;
                    }

                    if (aA_Renamed_Field != null)
                    {
                        for (i = 0; i < aA_Renamed_Field.Length; i++)
                        {
                            if (aA_Renamed_Field[i] != null)
                            {
                                // Under IsBagOpen alone these items are dropped from the array
                                // without being written back to the bag.
                                if (IsMenuOpen || IsPanelOpen)
                                {
                                    Char.myChar().bagItems[aA_Renamed_Field[i].index] = aA_Renamed_Field[i];
                                }

                                aA_Renamed_Field[i] = null;
                            }
                        }
                    }
                }

                // Only a positive OwnTradeXu amount is credited back to xu. OwnTradeItems items return to their
                // slots, while PartnerTradeItems entries are only cleared and never written into the bag.
                if (IsTradeWindowOpen)
                {
                    Notice.Reset();
                    if (OwnTradeXu > 0)
                    {
                        Char.myChar().xu += OwnTradeXu;
                    }

                    if (OwnTradeItems != null)
                    {
                        for (i = 0; i < OwnTradeItems.Length; i++)
                        {
                            if (OwnTradeItems[i] != null)
                            {
                                Char.myChar().bagItems[OwnTradeItems[i].index] = OwnTradeItems[i];
                                OwnTradeItems[i] = null;
                            }
                        }
                    }

                    if (PartnerTradeItems != null)
                    {
                        for (i = 0; i < PartnerTradeItems.Length; i++)
                        {
                            PartnerTradeItems[i] = null;
                        }
                    }
                }
            }

            // This reads IsTradeWindowOpen before it is cleared further down, so op57 goes out once for each
            // close of a screen opened by ResetScreen. Moving the reset above this check would
            // stop the message.
            if (IsTradeWindowOpen)
            {
                GameService.GetInstance().SendEmptyOp57();
            }

            CCanvas.MenuScreen.IsActive = false;

            ChatScreen chat = ChatScreen.GetInstance();
            chat.ChatField.Text = string.Empty;
            chat.IsOpen = false;
            ChatScreen.GetInstance().MenuCommand = null;
            // Touch screens keep the skill bar as it is across panel closes.
            if (!CCanvas.HasPointerEvents)
            {
                SkillBarVisible = false;
            }

            aL_Renamed_Field = false;
            BonusActive = false;
            IsTradeDialogReady = false;

            IsAwaitingReply = false;
            IsNetworkBusy = false;
            IsCharPanelOpen = false;
            ShowItemInfo = false;
            IsQuestPanelOpen = false;
            IsPartyListOpen = false;
            IsDialogOpen = false;
            IsStepActive = false;
            IsFetchingFirst = false;
            IsBusy = false;
            HasTarget = false;

            IsNearbyListOpen = false;
            IsFriendListOpen = false;
            IsFetchingSecond = false;

            IsDuelListOpen = false;
            IsTransitioning = false;
            IsEnemyListOpen = false;
            DialogVisible = false;
            IsScreenLocked = false;

            OwnTradeStage = 0;
            cW_Renamed_Field = false;
            cX_Renamed_Field = false;
            cY_Renamed_Field = false;
            cZ_Renamed_Field = false;
            da_Renamed_Field = false;
            db_Renamed_Field = false;
            dc_Renamed_Field = false;
            dd_Renamed_Field = false;
            de_Renamed_Field = false;
            df_Renamed_Field = false;
            dg_Renamed_Field = false;
            HasPetData = false;
            HasMountData = false;
            HasTitleData = false;
            HasFashionData = false;
            HasEffectData = false;
            HasSkillData = false;
            HasQuestData = false;
            HasEventData = false;
            HasRecipeData = false;
            HasFoodData = false;
            IsAddingItems = false;
            IsStallFormOpen = false;
            IsFilterOpen = false;
            IsPanelOpen = false;
            IsMenuOpen = false;
            IsBagOpen = false;
            IsTradeWindowOpen = false;
            IsAlertOpen = false;
            IsListOpen = false;
            HasBoxData = false;
            IsCommandOpen = false;
            TabIndex = 0;
            select = 0;
            LastZoneIndex = -1;
            CursorRow = -1;
            ScrollItemCount = 0;
            FocusDepth = 0;
            OwnTradeStage = PartnerTradeStage = 0;
            // These are the same defaults the constructor sets.
            left = LeftCommand;
            right = FocusCommand;
            // Clearing these leaves StartBattle's tab-5 layout as the only thing that fills them.
            buttonXs = buttonYs = null;
            center = null;
            // A dead player, or one in state 14 or 5, always gets ReviveCommand as the center key after a
            // reset, so every panel close leaves that command in place.
            if (Char.myChar().hp <= 0 || Char.myChar().state == 14 || Char.myChar().state == 5)
            {
                if (CCanvas.IsSmallScreen)
                {
                    ReviveCommand.Caption = string.Empty;
                }

                center = ReviveCommand;
            }

            // The scroller is reset last, after every flag has been cleared.
            Scroller.Reset();
        }

        public override void keyPressed(int keyCode)
        {
            if (InputField != null && InputField.isFocus)
            {
                InputField.keyPressed(keyCode);
            }

            // The base screen handles the key even when the input field has already taken it.
            base.keyPressed(keyCode);
        }

        public static GameScr gI()
        {
            // One game screen serves the whole session; it is built on first use.
            if (instance == null)
            {
                instance = new GameScr();
            }

            return instance;
        }

        /// <summary>
        /// Total experience needed to finish levels 0 to level, from the exps table. A negative
        /// level gives 0.
        /// </summary>
        public static long b(int level)
        {
            long total = 0L;
            // With exps {100, 200, 400}, b(1) is 300, and b(5) stops at the table's end and gives
            // 700.
            for (int i = 0; i <= level && i < exps.Length; i++)
            {
                total += exps[i];
            }

            return total;
        }

        /// <summary>
        /// Works out the level the experience total reaches and the experience already gained
        /// inside that level (F), which the experience bar shows against exps[level].
        /// </summary>
        public static void a(long exp, bool setLevel)
        {
            Char me = Char.myChar();
            int level = 0;
            long rest = exp;
            // With exps {100, 200, 400} and 350 experience: 350 becomes 250 at level 1, 50 at
            // level 2, and 50 < 400 stops the loop, giving level 2 with F 50. Level never passes
            // the last index, so 1000 experience gives level 2 with 700 left over.
            while (level < exps.Length - 1 && rest >= exps[level])
            {
                rest -= exps[level];
                level++;
            }

            if (setLevel)
            {
                me.level = level;
            }

            me.F = rest;
        }

        /// <summary>
        /// Empties everything that belongs to the current map: mobs, NPCs, other characters,
        /// dropped items, parties and floating texts. A map change and a return to character
        /// select both start from an empty map.
        /// </summary>
        public static void b()
        {
            // Lists are emptied in place, so any code holding one of these list objects sees it
            // empty.
            bosses.removeAllElements();
            bossInfos.removeAllElements();
            npcVector.removeAllElements();
            charVector.removeAllElements();
            itemRoiVector.removeAllElements();
            Parties.removeAllElements();
            floatTexts.removeAllElements();
            PendingTasksA.removeAllElements();
            PendingTasksB.removeAllElements();
            PendingTasksC.removeAllElements();
        }

        /// <summary>
        /// Forgets the item lists and the items held by the panels, so that the next character
        /// does not see the last one's.
        /// </summary>
        public static void o()
        {
            // Held items are dropped here and not written back to the bag, unlike in ClearState.
            aA_Renamed_Field = OwnTradeItems = PartnerTradeItems = null;
            CombineItems = UpgradeMaterials = null;
            UpgradeItem = aI_Renamed_Field = null;
            CraftItem = null;
            TradeItems = MaterialItems = CraftItems = EventItems = null;
            ActiveEffects.removeAllElements();
            ExtraTemplates.removeAllElements();
            CurrentPlayer = null;
            IsMenuOpen = IsPanelOpen = IsAlertOpen = false;
        }

        /// <summary>
        /// Called once a new map has been read: lays out the HUD corners and side panel for the
        /// view size that a(bool) has just worked out.
        /// </summary>
        public void loadMapScreen()
        {
            LoadLayout();
        }

        /// <summary>
        /// Opens the character panel on the info tab for CurrentPlayer, the character whose data
        /// the server has just sent.
        /// </summary>
        public void K()
        {
            Scroller.Reset();
            SkillPanel.Reset();
            // TabIndex is set before StartBattle, which sends op93 on tab 3 only when
            // CurrentPlayer has the local character's playerId.
            TabIndex = 3;
            FocusDepth = 0;
            StartBattle();
        }

        /// <summary>
        /// The entries of doBanThan: opens the character panel on the given tab (CString.ck) for
        /// the player's own character. The info tab (3) asks op 93 for it in StartBattle.
        /// </summary>
        private void OpenOwnPanel(int tab)
        {
            // With CurrentPlayer set to the local character, tab 3 always passes StartBattle's
            // check and sends op93.
            CurrentPlayer = Char.myChar();
            Scroller.Reset();
            SkillPanel.Reset();
            TabIndex = tab;
            FocusDepth = 0;
            StartBattle();
        }

        /// <summary>
        /// Called when the clan storage items (Char.af.p) arrive: the open panel rebuilds its
        /// soft keys for the new contents.
        /// </summary>
        public void N()
        {
            RefreshCommands();
        }

        /// <summary>
        /// The options an NPC offers after speaking (S->C 39). Each option is a menu command
        /// 88817, which sends the chosen row to the NPC with op 29.
        /// </summary>
        public static void a(string[] options, NonPlayerCharacter npc)
        {
            ElementVector<Command> commands = new ElementVector<Command>();
            // Commands are added in option order, so each row's position matches its option index.
            // An empty array opens an empty menu.
            for (int i = 0; i < options.Length; i++)
            {
                commands.addElement(new Command(options[i], (IActionListener)CCanvas.instance, 88817, null));
            }

            CCanvas.MenuScreen.Open(commands);
        }

        /// <summary>
        /// A newly learnt skill takes the first free on-screen slot.
        /// </summary>
        public void a(Skill skill)
        {
            for (int i = 0; i < SkillList.Length; i++)
            {
                // When every slot is taken, the skill is not placed anywhere.
                if (SkillList[i] == null)
                {
                    SkillList[i] = skill;
                    return;
                }
            }
        }

        /// <summary>
        /// Skill ids saved by the server, one byte per slot, 255 (-1) for an empty slot. Each id
        /// is looked up among the character's own skills.
        /// </summary>
        private static Skill[] ReadSkillSlots(byte[] data, int length)
        {
            Skill[] slots = new Skill[length];
            if (data == null)
            {
                return slots;
            }

            // With data {3, 255, 7} and length 5, slot 0 takes skill 3, slot 1 stays empty, slot 2
            // takes skill 7 if the character owns it, and slots 3 and 4 stay empty because data is
            // shorter. An id the character lacks also leaves its slot empty.
            for (int i = 0; i < length && i < data.Length; i++)
            {
                if (data[i] == 255)
                {
                    continue;
                }

                for (int j = 0; j < Char.myChar().mySkills.size(); j++)
                {
                    Skill skill = Char.myChar().mySkills.elementAt(j);
                    // The first owned skill with a matching id fills the slot.
                    if (skill.info.id == data[i])
                    {
                        slots[i] = skill;
                        break;
                    }
                }
            }

            return slots;
        }

        /// <summary>
        /// "OSkill": the on-screen skill slots (SkillList), saved from SkillIds in OnHide.
        /// </summary>
        public void a(byte[] data)
        {
            SkillList = ReadSkillSlots(data, SkillList.Length);
        }

        /// <summary>
        /// "KSkill": the skills on the number keys 1 to 5 (em).
        /// </summary>
        public void b(byte[] data)
        {
            em = ReadSkillSlots(data, 5);
        }

        /// <summary>
        /// "CSkill": the three equipped skills, saved from EquippedSkillIds in OnHide.
        /// </summary>
        public void c(byte[] data)
        {
            EquippedSkills = ReadSkillSlots(data, EquippedSkills.Length);
        }

        /// <summary>
        /// nj_part: a short count, then for each part its type byte (0..3, which sets the slot
        /// count in BodyPart) and for each slot the image id (short) and the x and y offsets
        /// (bytes). The part id is its position.
        /// </summary>
        public static void j()
        {
            try
            {
                // If reading the count fails, BodyParts keeps its earlier value; if a later read
                // fails, the error is logged and the entries not yet read stay null.
                MyDataInputStream dis = new MyDataInputStream(new System.IO.MemoryStream(Rms.loadRMS("nj_part")));
                BodyParts = new BodyPart[dis.readShort()];
                for (int i = 0; i < BodyParts.Length; i++)
                {
                    BodyParts[i] = new BodyPart(dis.readByte());
                    for (int k = 0; k < BodyParts[i].Slots.Length; k++)
                    {
                        ItemOption slot = new ItemOption();
                        slot.ImageId = dis.readShort();
                        slot.Dx = dis.readByte();
                        slot.Dy = dis.readByte();
                        BodyParts[i].Slots[k] = slot;
                    }
                }
            }
            catch (Exception ex)
            {
                SupportClass.WriteStackTrace(ex);
            }
        }

        /// <summary>
        /// nj_effect: a short count, then for each effect a frame count byte and for each frame
        /// the image id (short) and the x and y offsets (bytes). The effect id is its position in
        /// ItemImages.
        /// </summary>
        public static void k()
        {
            ItemImages = ReadFrameTable("nj_effect");
        }

        /// <summary>
        /// nj_arrow: the same layout as nj_effect.
        /// </summary>
        public static void l()
        {
            Arrows = ReadFrameTable("nj_arrow");
        }

        private static ItemGroup2[] ReadFrameTable(string record)
        {
            try
            {
                MyDataInputStream dis = new MyDataInputStream(new System.IO.MemoryStream(Rms.loadRMS(record)));
                ItemGroup2[] table = new ItemGroup2[dis.readShort()];
                for (int i = 0; i < table.Length; i++)
                {
                    table[i] = new ItemGroup2();
                    // Index is set to the entry's position in the table.
                    table[i].Index = i;
                    table[i].Items = new Counters[dis.readByte()];
                    for (int f = 0; f < table[i].Items.Length; f++)
                    {
                        Counters frame = new Counters();
                        frame.Primary = dis.readShort();
                        frame.Secondary = dis.readByte();
                        frame.Tertiary = dis.readByte();
                        table[i].Items[f] = frame;
                    }
                }
                return table;
            }
            catch (Exception ex)
            {
                SupportClass.WriteStackTrace(ex);
                // A failed read returns null, and k() and l() assign that null over their previous
                // table.
                return null;
            }
        }

        /// <summary>
        /// nj_skill: a short count, then for each skill effect the skill template id (short), its
        /// image id (short) and a flag byte. ChatBoxes is indexed by the skill template id.
        /// </summary>
        public static void m()
        {
            try
            {
                MyDataInputStream dis = new MyDataInputStream(new System.IO.MemoryStream(Rms.loadRMS("nj_skill")));
                int count = dis.readShort();
                ChatBoxes = new object[count];
                for (int i = 0; i < count; i++)
                {
                    Counters entry = new Counters();
                    entry.Primary = dis.readShort();
                    entry.Secondary = dis.readShort();
                    entry.Tertiary = dis.readByte();
                    // The entry is stored at its own skill template id, not at i.
                    ChatBoxes[entry.Primary] = entry;
                }
            }
            catch (Exception ex)
            {
                SupportClass.WriteStackTrace(ex);
            }
        }

        /// <summary>
        /// The own character arrived with its first flag (c) set: it gets the effect that a
        /// character with that flag shows when it goes (MessageHandler.2, message 2).
        /// </summary>
        public static void g3()
        {
            effect.MoveEffect.moveEff(60, Char.myChar().x, Char.myChar().y, 1);
        }

        /// <summary>
        /// The own character arrived with its second flag (bP2) set: it gets the effect that a
        /// character with that flag shows when it comes (MessageHandler.5, ReadPlayerInfo).
        /// </summary>
        public static void h3()
        {
            effect.MoveEffect.moveEff(141, Char.myChar().x, Char.myChar().y, 0);
        }

        /// <summary>
        /// The server's code image (boss image 219) is kept and drawn above the player while the
        /// code check is on.
        /// </summary>
        public void parseMa(Image image)
        {
            MaImage = image;
        }
    }
}
