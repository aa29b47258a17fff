/*
 * Acts as the game's main canvas: it turns key and pointer events into shared static state, runs
 * each frame's update and paint, and owns the shared dialogs and the multi-layer scrolling
 * background. The host calls init, then load; load builds fonts, menus, images and language, then
 * shows the saved screen or a splash screen. Each update advances frame counters and timers, then
 * lets the active dialog or menu and the current screen act on input. Paint draws the screen first
 * and the overlays after it. Background layout comes from SetBackgroundType and is drawn by
 * DrawBackground. The shared TextDialog commands come back as action ids to perform, which sends
 * the matching network requests.
 */
using System;
using javax.microedition.lcdui;
using Library;

namespace Game3 {

	public sealed class CCanvas : TCanvas, model.IActionListener {

		/// <summary>
		/// Low-graphics mode turns off parallax layers, clouds, the sun and the effect sprites.
		/// Load sets it from the stored "lowGraphic" value on devices without pointer events.
		/// </summary>
		public static bool IsLowGraphics = false;
		public static Image PendingImage = null;
		public static readonly bool IsAvailable = true;
		public static bool IsReady = true;
		public static bool IsFlashing = false;
		public static bool IsPaused;
		public static bool HasPointerEvents = false;

		public static bool IsLargeScreen, IsSmallScreen;
		public static bool IsHighResolution;
		public static CCanvas instance;
		internal static bool ResourceLoaded = false;
		/// <summary>
		/// Per-key state arrays share one index per mapped key (2, 4, 5, 6, 8, 10, 11, 12, 13 are
		/// used). keyPressed is cleared on release or by ClearKeyPressed. keyHold stays set until
		/// ClearKeyHold.
		/// </summary>
		public static bool[] keyHold = new bool[14];
		private static bool[] keyReleased = new bool[14];
		public static bool[] keyPressed = new bool[14];

		public static bool IsPointerDown;
		public static bool IsPointerClick;

		/// <summary>
		/// Set on pointer release and cleared only by ClearKeyHold, so the hit tests below still
		/// match for the frames after release until that call.
		/// </summary>
		public static bool isPointerJustRelease;

		public static int PointerX, PointerY;
		public static int PressX, PressY;

		/// <summary>
		/// Ring buffer of the last four drag positions, written at dragIndex.
		/// </summary>
		public static model.Point[] DragPoints = new model.Point[4];
		private int[] effectX;
		private int[] effectY;
		/// <summary>
		/// Frame index per effect slot; -1 means the slot is free.
		/// </summary>
		private int[] effectFrame;

		/// <summary>
		/// Frame counter used for animation timing; update wraps it so it stays in 0..10001.
		/// </summary>
		public static int nRun;
		public static int ShakeFrames;

		public static bool IsSlowTick;
		public static bool IsVerySlowTick;

		/// <summary>
		/// Unix-epoch milliseconds of the last slow and very slow pulses.
		/// </summary>
		private static long lastSlowTick;
		private static long lastVerySlowTick;

		public static int ScreenWidth, ScreenHeight;

		public static int HalfWidth, HalfHeight;

		public static screen.CScreen curScr;
		public static screen.CommandMenu MenuScreen;
		public static screen.AccountData LoadingScreen;
		public static screen.LoginScr LoginScreen;
		public static screen.LanguageScreen ServerScreen;
		public static model.Dialog ActiveDialog;
		public static model.TextDialog DialogBox;
		public static model.InputDialog InputDialog;
		public static model.TextDialog2 TextDialog;
		public static Auth.UiPainter Config;
		public static screen.SecondaryScreen SecondaryScreen;
		private static Image[] layerImages;
		private static int skyColor;
		private static int dragIndex = 0;
		public static int FlashTimer;
		private static int[] layerWidths;
		private mGraphics canvasGraphics;
		private static bool isBackgroundReady;
		private static int skyHeight;
		/// <summary>
		/// Y positions for each background layer. The base* pair is used by background types 0 and
		/// 1; layer0Y and layer1Y are used by the other types.
		/// </summary>
		private static int baseLayer0Y, baseLayer1Y, layer2Y, layer3Y;
		private static int layer0Y, layer1Y;
		private static Image cloudImage;
		private static Image sunImage;
		public static Image[] BdImages = new Image[2];
		public static int ImageWidth;
		public static int ImageHeight;
		private static int[] cloudX;
		private static int[] cloudY;
		private static int sunX, sunY;

		public static int BgType = -1;

		private static long lastTimePress = 0;

		public static int keyAsciiPress;

		/// <summary>
		/// Per-layer right-shift applied to CameraX for parallax. A larger shift scrolls slower, so
		/// shift 4 moves at 1/16 camera speed.
		/// </summary>
		private static int[] layerShifts;

		/** hieu ung */
		private static int[] weatherX;
		private static int[] weatherY;
		private static int[] weatherFrame;
		private static Image[] weatherImages;
		private static Image loadingIconImage;
		private static Image[][] effectImages;

		public static bool IsShowingDebug = false, ShowSecondaryInfo = false;

		public static Image DebugImage;
		/// <summary>
		/// Set during static initialisation while ScreenWidth is still 0, so the debug ticker
		/// starts at x 0 until it first wraps.
		/// </summary>
		private static int tickerX = ScreenWidth;

		protected internal override void init() {
			instance = this;
			model.CString.init();

			Music.init();
			Music.setVolume(100);
		}

		/// <summary>
		/// Runs once the graphics context exists. Screen-size flags, fonts and menus have to be set
		/// up before screens and images are built, and language must be read from storage before
		/// the second CString.init.
		/// </summary>
		protected internal override void load() {
			canvasGraphics = new mGraphics(Graphics);
			ScreenWidth = ScaledWidth;
			ScreenHeight = ScaledHeight;
			HalfWidth = ScreenWidth >> 1;
			HalfHeight = ScreenHeight >> 1;

			// The size flags are only set on pointer devices. At width 240, both IsLargeScreen and
			// IsSmallScreen become true. At width 320, IsLargeScreen and IsHighResolution are
			// true.
			if (hasPointerEvents()) {
				HasPointerEvents = true;
				if (ScreenWidth >= 240) {
					IsLargeScreen = true;
				}
				if (ScreenWidth < 320) {
					IsSmallScreen = true;
				}
				if (ScreenWidth >= 320) {
					IsHighResolution = true;
				}
			}
			mFont.loadFont();

			// Short screens (160 px or less) get a smaller bar and command height. ApplyCmdHeight
			// then applies this after the painter is created.
			if (ScreenHeight <= 160) {
				Auth.UiPainter.BarHeight = 15;
				screen.CScreen.CmdHeight = 17;
			}

			MenuScreen = new screen.CommandMenu();

			DialogBox = new model.TextDialog();

			Config = new Auth.UiPainter();
			screen.CScreen.ApplyCmdHeight();

			ServerScreen = new screen.LanguageScreen();
			ResourceLoaded = true;

			// Both effect slots get five frames loaded from "/e/d{slot}{frame}.png". The frames
			// only load once across reloads, but the slot arrays are reset to free every time.
			if (IsLowGraphics == false) {
				if (effectImages == null) {
					effectImages = new Image[2][];
					for (int i = 0; i < 2; i++) {
						effectImages[i] = new Image[5];
					}
					for (int i = 0; i < 2; i++) {
						for (int j = 0; j < 5; j++) {
							effectImages[i][j] = loadImage("/e/d" + i + j + ".png");
						}
					}
				}
				effectX = new int[2];
				effectY = new int[2];
				effectFrame = new int[2];
				// -1 marks both effect slots as idle, so TryQueueCloud can take them.
				effectFrame[0] = (effectFrame[1] = -1);
			}
			LoadWeatherImages();

			// load language

			int lg;
			// A negative stored value means no language has been saved yet, so language 0 is used.
			// CString.init is then run again to load strings for the chosen language.
			if ((lg = Rms.loadRMSInt("indLanguage")) < 0)
				model.CString.isLanguage = 0;
			else
				model.CString.isLanguage = lg;
			model.CString.init();

			// load others image
			loadingIconImage = loadImage("/u/f.png");

			if (HasPointerEvents) {
				for (int i = 0; i < 2; i++) {
					BdImages[i] = loadImage("/hd/bd" + i + ".png");
				}
				ImageWidth = mGraphics.getWidth(BdImages[0]);
				ImageHeight = mGraphics.getHeight(BdImages[0]);
			} else {
				// load medium or low graphic
				if (Rms.loadRMSInt("lowGraphic") == 1) {
					IsLowGraphics = true;
				}
			}

			model.BigImage.LoadImages();
			loadImage();

			Maps.TileMap.mapImg = null;

			// If a screen already exists when load runs again, it is shown again; otherwise the
			// game starts at the splash screen.
			if (curScr != null)
				curScr.show();
			else
				new screen.SplashScr().show();
			SupportClass.WriteLine("Load Done!");
		}

		public static CCanvas GetInstance() {
			return instance;
		}

		/// <summary>
		/// Opens the network session to the host and port defined on the midlet.
		/// </summary>
		public static void ConnectServer() {
			network.Session_ME.GetInstance().connect(GameMidlet.ServerHost, GameMidlet.DefaultPort);
		}

		/// <summary>
		/// Creates the login, account, secondary and two input dialogs. Until this is called, those
		/// static fields stay null.
		/// </summary>
		public void InitScreens() {
			LoginScreen = new screen.LoginScr();
			LoadingScreen = new screen.AccountData();
			SecondaryScreen = new screen.SecondaryScreen();
			InputDialog = new model.InputDialog();
			TextDialog = new model.TextDialog2();
		}

		/// <summary>
		/// Called once per frame; any exception is logged so the loop keeps running.
		/// </summary>
		protected internal override void update() {
			try {
				{
					// Converts .NET ticks to milliseconds since the Unix epoch by removing the
					// epoch tick offset and dividing by 10000.
					long current = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;
					// IsSlowTick is a one-frame pulse set at most every 780 ms. The !IsSlowTick
					// test forces it back to false on the next frame, even when frames are slow.
					// IsVerySlowTick does the same every 7800 ms.
					if (current - lastSlowTick >= 260 * 3 && !IsSlowTick) {
						lastSlowTick = current;
						IsSlowTick = true;
					} else IsSlowTick = false;

					if (current - lastVerySlowTick >= 2600 * 3 && !IsVerySlowTick) {
						lastVerySlowTick = current;
						IsVerySlowTick = true;
					} else IsVerySlowTick = false;
				}

				if (ShakeFrames > 0)
					ShakeFrames--;

				// Compares the value before the increment. From 10000 it becomes 10001; the next
				// call sees 10001 and resets to 0.
				if (nRun++ > 10000)
					nRun = 0;

				if (curScr != null) {
					// An open dialog takes input ahead of the command menu. The current screen
					// still gets input() every frame, but its update() is skipped while paused.
					if (ActiveDialog != null) {
						ActiveDialog.Update();
					} else if (MenuScreen.IsActive) {
						MenuScreen.UpdateScrolling();
						MenuScreen.UpdateInput();
					}
					if (!IsPaused) {
						curScr.update();
					}
					curScr.input();
				}
				// When the AppState pause is set and the current time passes Elapsed, the pause is
				// cleared. A positive Score is then passed as an action id to GameScr.perform, and
				// errors there are logged without stopping the frame.
				if (Auth.AppState.Paused && ((System.DateTime.Now.Ticks - 621355968000000000) / 10000 > Auth.AppState.Elapsed)) {
					Auth.AppState.Paused = false;
					try {
						if (Auth.AppState.Score > 0)
							screen.GameScr.gI().perform(Auth.AppState.Score, null);
					} catch (Exception ex) {
						SupportClass.WriteStackTrace(ex);
					}
				}
				// hieu ung top di chuyen
				screen.Notice.Tick();

			} catch (Exception e2) {
				SupportClass.WriteStackTrace(e2);
			}

		}

		/// <summary>
		/// Counts down FlashTimer each call; the flash ends when it drops below 0.
		/// </summary>
		public static void UpdateFlash() {
			if (CCanvas.IsFlashing) {
				if ((CCanvas.FlashTimer -= 1) < 0)
					CCanvas.IsFlashing = false;
			}
		}

		/// <summary>
		/// Cloud i moves 1 px only on frames where nRun is a multiple of (i+2)*8: every 16 frames
		/// for cloud 0, 24 for cloud 1, up to 48 for the fifth cloud of type 2. Once past the right
		/// edge by half its width, it re-enters half a width left of the screen.
		/// </summary>
		public static void UpdateClouds() {
			if (!CCanvas.IsLowGraphics && CCanvas.cloudImage != null) {

				for (int i = 0; i < cloudX.Length; i++) {
					if (nRun % ((i + 2) << 3) == 0) {
						cloudX[i]++;
						if (cloudX[i] > (screen.GameScr.ScreenWidth + (mGraphics.getWidth(cloudImage) >> 1))) {
							cloudX[i] = -(mGraphics.getWidth(cloudImage) >> 1);
						}
					}
				}
			}
			return;
		}

		/// <summary>
		/// Draws the sky and parallax layers for BgType, far layers first. Each tiled layer starts
		/// at -((CameraX &gt;&gt; shift) % width) and repeats every width until it passes the
		/// screen. With CameraX 500, shift 2 and width 24: 125 % 24 = 5, so tiles go at -5, 19, 43
		/// and so on.
		/// </summary>
		public static void DrawBackground(mGraphics g) {

			// During a flash, the screen is white when nRun % 10 is 8 or 9 and black for the other
			// eight frames.
			if (CCanvas.IsFlashing) {

				if (CCanvas.nRun % 10 > 7) {
					g.setColor(0xffffff);

				} else {
					g.setColor(0x000000);
				}
				g.fillRect(0, 0, screen.GameScr.ScreenWidth, screen.GameScr.ScreenHeight);
				return;
			}

			// When the background isn't ready, graphics are low, or there are no layers, only the
			// sky colour is filled (the else branch).
			if (CCanvas.isBackgroundReady && (IsLowGraphics == false) && layerImages != null) {

				g.setColor(skyColor);
				g.fillRect(0, 0, screen.GameScr.ScreenWidth, skyHeight);

				// Types 0 and 1 use fixed shifts and tile widths (24, 24, 64, 192) instead of
				// layerShifts and layerWidths. They draw only the first two clouds.
				if (BgType >= 0 && BgType <= 1) {
					if (layerImages[0] != null) {
						for (int i = -((screen.GameScr.CameraX >> 1) % 24); i < screen.GameScr.ScreenWidth; i += 24) {
							g.drawImage(layerImages[0], i, baseLayer0Y, 0);
						}
					}
					if (layerImages[1] != null) {
						for (int i = -((screen.GameScr.CameraX >> 2) % 24); i < screen.GameScr.ScreenWidth; i += 24) {
							g.drawImage(layerImages[1], i, baseLayer1Y, 0);
						}
					}
					if (layerImages[3] != null) {
						for (int i = -((screen.GameScr.CameraX >> 4) % 64); i < screen.GameScr.ScreenWidth; i += 64) {
							g.drawImage(layerImages[3], i, layer3Y, 0);
						}
					}
					if (sunImage != null) {
						g.drawImage(sunImage, sunX, sunY, 3);
					}
					if (cloudImage != null) {
						for (int i = 0; i < 2; i++) {
							g.drawImage(cloudImage, cloudX[i], cloudY[i], 3);
						}
					}
					if (layerImages[2] != null) {
						for (int i = -((screen.GameScr.CameraX >> 3) % 192); i < screen.GameScr.ScreenWidth; i += 192) {
							g.drawImage(layerImages[2], i, layer2Y, 0);
						}
					}
				} else if (BgType >= 2 && BgType <= 6) {

					if (sunImage != null) {
						g.drawImage(sunImage, sunX, sunY, 3);
					}

					if (cloudImage != null) {
						for (int i = 0; i < cloudX.Length; i++) {
							g.drawImage(cloudImage, cloudX[i], cloudY[i], 3);
						}
					}

					if (BgType != 2) {
						if (layerImages[3] != null) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[3]) % layerWidths[3]); i < screen.GameScr.ScreenWidth; i += layerWidths[3]) {
								g.drawImage(layerImages[3], i, layer3Y, 0);
							}
						}

						if (layerImages[2] != null) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[2]) % layerWidths[2]); i < screen.GameScr.ScreenWidth; i += layerWidths[2]) {
								g.drawImage(layerImages[2], i, layer2Y, 0);
							}
						}

						if (layerImages[1] != null) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[1]) % layerWidths[1]); i < screen.GameScr.ScreenWidth; i += layerWidths[1]) {
								g.drawImage(layerImages[1], i, layer1Y, 0);
							}
						}

						if (layerImages[0] != null) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[0]) % layerWidths[0]); i < screen.GameScr.ScreenWidth; i += layerWidths[0]) {
								g.drawImage(layerImages[0], i, layer0Y, 0);
							}
						}
					}

				} else if (BgType >= 7 && BgType <= 16) {

					g.setColor(skyColor);
					g.fillRect(0, 0, screen.GameScr.ScreenWidth, screen.GameScr.ScreenHeight);
					if (BgType != 8) {
						if (layerImages[3] != null) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[3]) % layerWidths[3]); i < screen.GameScr.ScreenWidth; i += layerWidths[3]) {
								if (BgType != 11 && BgType != 12) {
									g.drawImage(layerImages[3], i, layer3Y, 0);
								} else {
									g.drawImage(layerImages[3], i, screen.GameScr.ScreenHeight - mGraphics.getHeight(layerImages[3]), 0);
								}
							}
						}
					}
					if (BgType != 8 && BgType != 11 && BgType != 12) {
						if (layerImages[2] != null) {
							if (Maps.TileMap.mapID == 45) {
								g.drawImage(layerImages[2], screen.GameScr.ScreenWidth, layer2Y, 0);
							} else {
								for (int i = -((screen.GameScr.CameraX >> layerShifts[2]) % layerWidths[2]); i < screen.GameScr.ScreenWidth; i += layerWidths[2]) {
									if (BgType == 14) {
										g.drawImage(layerImages[2], i, layer2Y + 12, 0);
									} else {
										g.drawImage(layerImages[2], i, layer2Y, 0);
									}
								}
							}
						}
					}
					if (BgType != 11 && BgType != 12) {
						if (layerImages[1] != null && Maps.TileMap.mapID != 52) {
							for (int i = -((screen.GameScr.CameraX >> layerShifts[1]) % layerWidths[1]); i < screen.GameScr.ScreenWidth; i += layerWidths[1]) {
								g.drawImage(layerImages[1], i, layer1Y, 0);
							}
						}
					}

					// Maps 45 and 55 get a dark fill starting 20 px below the layer-0 top, before
					// layer 0 is drawn over it.
					if (Maps.TileMap.mapID == 45 || Maps.TileMap.mapID == 55) {
						g.setColor(0x110000);
						g.fillRect(0, layer0Y + 20, screen.GameScr.ScreenWidth, (int) screen.GameScr.ScreenHeight);
					}

					if (layerImages[0] != null) {
						for (int i = -((screen.GameScr.CameraX >> layerShifts[0]) % layerWidths[0]); i < screen.GameScr.ScreenWidth; i += layerWidths[0]) {
							g.drawImage(layerImages[0], i, layer0Y, 0);
						}
					}

					if (cloudImage != null) {
						// Types 13 and 15 draw their clouds 130 px higher than the computed cloud
						// rows.
						if (BgType != 13 && BgType != 15) {
							for (int i = 0; i < 2; i++) {
								g.drawImage(cloudImage, cloudX[i], cloudY[i], 3);
							}
						} else {
							for (int i = 0; i < 2; i++) {
								g.drawImage(cloudImage, cloudX[i], cloudY[i] - 130, 3);
							}
						}
					}
				}
			} else {
				g.setColor(skyColor);
				g.fillRect(0, 0, screen.GameScr.ScreenWidth, screen.GameScr.ScreenHeight);
			}
			return;

		}

		/// <summary>
		/// Drops the current background images. DrawBackground then falls back to a plain sky fill
		/// until SetBackgroundType runs again.
		/// </summary>
		public static void ReleaseImages() {
			CCanvas.layerImages = null;
			CCanvas.cloudImage = null;
			CCanvas.sunImage = null;
		}

		private static Image[][] backgroundImages = new Image[4][];
		private static Image[] cloudImages = new Image[4];
		private static Image[] sunImages = new Image[2];

		/// <summary>
		/// Loads background rows 0 to 3 (row i feeds layer i) and leaves listed indexes null. Cloud
		/// and sun variants and other modules' images are loaded after them. SetBackgroundType
		/// indexes into these rows, so this must run first.
		/// </summary>
		private static void loadImage() {
			backgroundImages[0] = new Image[17];
			for (int i = 0; i < 17; i++) {
				if (i != 12)
					backgroundImages[0][i] = loadImage("/bgr/bg0" + i + ".png");
			}
			backgroundImages[1] = new Image[17];
			for (int i = 0; i < 17; i++) {
				if (i != 4 && i != 9 && i != 10 && i != 11 && i != 12)
					backgroundImages[1][i] = loadImage("/bgr/bg1" + i + ".png");
			}

			backgroundImages[2] = new Image[17];
			for (int i = 0; i < 17; i++) {
				if (i != 4 && i != 7 && i != 9 && i != 10 && i != 11 && i != 12 && i != 13 && i != 15)
					backgroundImages[2][i] = loadImage("/bgr/bg2" + i + ".png");
			}

			backgroundImages[3] = new Image[15];
			for (int i = 0; i < 15; i++) {
				if (i != 6 && i != 10 && i != 11 && i != 12 && i != 13 && i != 14)
					backgroundImages[3][i] = loadImage("/bgr/bg3" + i + ".png");
			}
			for (int i = 0; i < 4; i++) {
				cloudImages[i] = loadImage("/bgr/cl" + i + ".png");
			}
			sunImages[0] = loadImage("/bgr/sun0.png");
			sunImages[1] = loadImage("/bgr/sun1.png");

			Maps.TileMap.loadImage();

			effect.WeatherEffect.loadImage();
			screen.GameScr.loadImage();
			screen.CommandMenu.loadImage();
		}

		/// <summary>
		/// Chooses the per-layer images, parallax shifts, sky colour, sun and clouds for a
		/// background type, and then works out every layer's Y position. Types 0 and 1 keep the
		/// earlier layerShifts because their drawing does not use them. The type must be a valid
		/// index into AnchorFlags.j and AnchorFlags.i.
		/// </summary>
		public static void SetBackgroundType(int type) {
			// Per-type amounts added to a layer's Y. A positive value moves that layer down to
			// overlap the layer beneath it.
			sbyte layer1Offset = 0;
			sbyte layer2Offset = 0;
			sbyte layer3Offset = 0;

			BgType = type;

			switch (type) {
			case 2:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 3:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 4:
				layer1Offset = 9;
				layer2Offset = 6;

				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 5:
				layerShifts = new int[] { 1, 1, 1, 1 };
				break;

			case 6:
				layer1Offset = 12;
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 7:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 8:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 9:
				layer1Offset = 16;
				layer2Offset = 10;
				layer3Offset = 6;
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 10:
				layerShifts = new int[] { 1, 1, 1, 1 };
				break;

			case 11:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 12:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 13:
				layer1Offset = 60;
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 14:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 15:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 16:
				layerShifts = new int[] { 1, 2, 3, 4 };
				break;

			case 0:
				break;

			case 1:

				break;
			}
			skyColor = Auth.AnchorFlags.j[BgType];
			try {
				if (IsLowGraphics == false) {
					layerImages = new Image[4];
					layerWidths = new int[4];
					// AnchorFlags.i[type][layer] gives the image index for each layer, with -1
					// meaning that layer is not used. A layer's width is only recorded when it has
					// an image.
					for (int i = 0; i < 4; i++) {
						if (Auth.AnchorFlags.i[BgType][i] != -1) {
							if (layerImages[i] == null) {
								layerImages[i] = backgroundImages[i][Auth.AnchorFlags.i[BgType][i]];
							}
						}
						if (layerImages[i] != null) {
							layerWidths[i] = mGraphics.getWidth(layerImages[i]);
						}
					}
					// Type 10 reuses row 0 image 9 for layers 1 and 2. Type 12 takes row 3 image 9
					// for layer 3, whatever the table says.
					if (BgType == 10) {
						layerImages[1] = backgroundImages[0][9];
						layerImages[2] = backgroundImages[0][9];

						layerWidths[1] = mGraphics.getWidth(layerImages[1]);
						layerWidths[2] = mGraphics.getWidth(layerImages[2]);
					}
					if (BgType == 12) {
						layerImages[3] = backgroundImages[3][9];
						layerWidths[3] = mGraphics.getWidth(layerImages[3]);
					}
					// Types 14 to 16 place layers 0 and 1 here, since the stacking below only
					// covers types 2 to 13. Without pointer events, type 15 keeps the previous
					// layer0Y and layer1Y.
					if (BgType == 14) {
						if (HasPointerEvents) {
							layer0Y = layer1Y = ScreenHeight - mGraphics.getHeight(layerImages[0]);
							layer1Y -= mGraphics.getHeight(layerImages[1]);
						} else {
							layer0Y = layer1Y = ScreenHeight - mGraphics.getHeight(layerImages[0]) - 45;
							layer1Y -= mGraphics.getHeight(layerImages[1]);
						}
					}

					if (BgType == 15) {
						if (HasPointerEvents) {
							layer0Y = layer1Y = ScreenHeight - mGraphics.getHeight(layerImages[0]);
							layer1Y -= mGraphics.getHeight(layerImages[1]);
							layer1Y += 100;
						}
					}

					if (BgType == 16) {
						if (HasPointerEvents) {
							layer0Y = layer1Y = ScreenHeight - mGraphics.getHeight(layerImages[0]);
							layer1Y -= mGraphics.getHeight(layerImages[1]);
							layer1Y += 100;
						} else {
							layer0Y = layer1Y = ScreenHeight - mGraphics.getHeight(layerImages[0]) - 40;
							layer1Y -= mGraphics.getHeight(layerImages[1]);
							layer1Y += 100;
						}
					}
				}
				// Sun and clouds are cleared for every type except 0, 1 and 2. Types 7, 11 and 12
				// then get a cloud (except on map 20), and types 13 and 15 get cloud image 2.
				if (BgType >= 0 && BgType <= 1) {
					cloudImage = cloudImages[0];
					sunImage = sunImages[0];
				} else {
					cloudImage = null;
					sunImage = null;
				}
				if (BgType == 2) {
					cloudImage = cloudImages[1];
					sunImage = sunImages[1];
				}
				if (BgType == 7 || BgType == 11 || BgType == 12) {
					if (Maps.TileMap.mapID == 20) {
						cloudImage = null;
					} else {
						cloudImage = cloudImages[0];
					}
				}

				if (type == 13 || type == 15) {
					cloudImage = cloudImages[2];
				}
			} catch (Exception e) {
				SupportClass.WriteStackTrace(e);
			}

			isBackgroundReady = false;
			if (IsLowGraphics == false) {
				isBackgroundReady = true;

				// Stacks layers upward from the bottom. For a 320 px screen with layers 0 to 2 at
				// 40, 30 and 50 px: baseLayer0Y 280, baseLayer1Y 250, layer2Y 200, and skyHeight
				// 320-120+11 = 211.
				if (layerImages[0] != null && layerImages[1] != null && layerImages[2] != null) {
					skyHeight = screen.GameScr.ScreenHeight - (mGraphics.getHeight(layerImages[0]) + mGraphics.getHeight(layerImages[1])
							+ mGraphics.getHeight(layerImages[2]));
					skyHeight += 11;
				}
				if (layerImages[0] != null) {
					baseLayer0Y = screen.GameScr.ScreenHeight - mGraphics.getHeight(layerImages[0]);
				}

				if (layerImages[1] != null) {
					baseLayer1Y = baseLayer0Y - mGraphics.getHeight(layerImages[1]);
				}

				if (layerImages[2] != null) {
					layer2Y = baseLayer1Y - mGraphics.getHeight(layerImages[2]);
				}

				if (layerImages[3] != null) {
					layer3Y = baseLayer1Y - mGraphics.getHeight(layerImages[3]);
					layer3Y -= 10;
				}

				// For types 2 to 13, layer 0 sits on the bottom, layer 1 sits on layer 0, and
				// layer 3 sits on layer 1. The sky ends at layer 3's top. Layer 2 hangs from layer
				// 1, so it can overlap layer 3. Each step adds that type's offset.
				if (BgType >= 2 && BgType <= 13) {
					layer0Y = screen.GameScr.ScreenHeight - mGraphics.getHeight(layerImages[0]);

					int temp = layer0Y;
					if (layerImages[1] != null) {
						temp -= mGraphics.getHeight(layerImages[1]);
						temp += layer1Offset;
					}
					layer1Y = temp;
					if (layerImages[3] != null) {
						temp -= mGraphics.getHeight(layerImages[3]);
						temp += layer3Offset;
					}
					layer3Y = temp;
					skyHeight = temp;

					if (layerImages[2] != null) {
						layer2Y = layer1Y - mGraphics.getHeight(layerImages[2]);
						layer2Y += layer2Offset;
					}

					if (BgType == 2) {
						skyHeight = ScreenHeight;
					}
				}
			}
			// dy pushes the scene down so the key layer top sits no higher than two thirds of the
			// screen height. On a 320 px screen the target is 213: a layer1Y of 180 gives dy 33,
			// and 250 gives a negative value clamped to 0.
			int dy;
			if (BgType >= 2 && BgType <= 12) {
				dy = 2 * screen.GameScr.ScreenHeight / 3 - layer1Y;
			} else {
				dy = 2 * screen.GameScr.ScreenHeight / 3 - baseLayer1Y;
			}
			if (dy < 0)
				dy = 0;
			if ((Maps.TileMap.mapID == 48 && Maps.TileMap.mapID == 51)) {
				layer0Y += dy;
			}

			// layer1Y only moves with dy for types 2 to 6; the base and upper layers, sky and sun
			// always move.
			if (BgType >= 2 && BgType <= 6) {
				layer1Y += dy;
			}
			skyHeight += dy;
			baseLayer0Y += dy;
			baseLayer1Y += dy;
			layer2Y += dy;
			layer3Y += dy;
			// The sun sits at three quarters of the width and one third of the sky height. The two
			// default clouds are at one third and two thirds of the width, 8 px above and below
			// half the sky height.
			sunX = 3 * screen.GameScr.ScreenWidth / 4;
			sunY = skyHeight / 3;

			cloudX = new int[] { screen.GameScr.ScreenWidth / 3, 2 * screen.GameScr.ScreenWidth / 3 };
			cloudY = new int[] { skyHeight / 2 - 8, skyHeight / 2 + 8 };

			// Type 2 uses five clouds and a higher sun; UpdateClouds and the type 2 to 6 drawing
			// both loop over all of them.
			if (BgType == 2) {
				sunY = skyHeight / 5;

				cloudX = new int[] { screen.GameScr.ScreenWidth / 3, 3 * screen.GameScr.ScreenWidth / 4, screen.GameScr.ScreenWidth / 3 - 15, screen.GameScr.ScreenWidth / 15,
						2 * screen.GameScr.ScreenWidth / 3 + 25 };
				cloudY = new int[] { skyHeight / 3 - 35, skyHeight / 3 + 12, skyHeight / 3 + 12, skyHeight / 2 + 12, skyHeight / 3 + 12 };
			}
			if (IsLowGraphics == false) {
				// Last per-type overrides, applied after dy. Type 8 puts layers 0 and 1 at 50 px
				// above mid-screen. Type 10 puts layer 3 on top of layer 2. Types 11 and 12 zero
				// layer3Y because drawing places that layer itself.
				if (BgType == 8) {
					layer0Y = layer1Y = screen.GameScr.HalfScreenHeight - 50;
				}

				if (BgType == 10) {
					if (layerImages[3] != null) {
						layer3Y = layer2Y - mGraphics.getHeight(layerImages[3]);
					}
				}

				if (BgType == 11 || BgType == 12) {
					layer3Y = 0;
				}
			}
		}

		/// <summary>
		/// Records press time and the ASCII code for digits, letters in 65..122, and keys 8, 10,
		/// 13, 32 and 19. An open dialog consumes the key and clears the ASCII code. Otherwise the
		/// screen sees the key before the key arrays are updated.
		/// </summary>
		protected internal override void onKeyPressed(int keyCode) {

			lastTimePress = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;
			if ((keyCode >= 48 && keyCode <= 57) || (keyCode >= 65 && keyCode <= 122) || keyCode == 10 || keyCode == 8
					|| keyCode == 13 || keyCode == 32 || keyCode == 19) {
				keyAsciiPress = keyCode;
			}

			if (ActiveDialog != null) {
				ActiveDialog.HandleKey(keyCode);
				keyAsciiPress = 0;
				return;
			}
			curScr.keyPressed(keyCode);
			// Maps key codes to shared slots, setting both pressed and hold. 35 and 42 are the
			// MIDP pound and star keys. Code 10 also arrives as ASCII above, so it fills
			// keyAsciiPress and slot 5 together.
			if (keyCode == -2 || keyCode == -39) {
				keyPressed[8] = true;
				keyHold[8] = true;
			} else if (keyCode == 35) {
				keyPressed[11] = true;
				keyHold[11] = true;
			} else if (keyCode == 42) {
				keyPressed[10] = true;
				keyHold[10] = true;
			} else if (keyCode == -1 || keyCode == -38) {
				keyPressed[2] = true;
				keyHold[2] = true;
			} else if (keyCode == -3) {
				keyPressed[4] = true;
				keyHold[4] = true;
			} else if (keyCode == -4) {
				keyPressed[6] = true;
				keyHold[6] = true;
			} else if (keyCode == -5 || keyCode == 10) {
				keyPressed[5] = true;
				keyHold[5] = true;
			} else if (keyCode == -6 || keyCode == -21) {
				keyPressed[12] = true;
				keyHold[12] = true;
			} else if (keyCode == -7 || keyCode == -22) {
				keyPressed[13] = true;
				keyHold[13] = true;
			}

		}

		/// <summary>
		/// Clears pressed state for the mapped key. keyHold stays set until ClearKeyHold. Only
		/// slots 5, 10, 11, 12 and 13 record a release.
		/// </summary>
		protected internal override void onKeyReleased(int keyCode) {
			keyAsciiPress = 0;

			if (keyCode == -2 || keyCode == -39) {
				keyPressed[8] = false;
			} else if (keyCode == 35) {
				keyPressed[11] = false;
				keyReleased[11] = true;
			} else if (keyCode == 42) {
				keyPressed[10] = false;
				keyReleased[10] = true;
			} else if (keyCode == -1 || keyCode == -38) {
				keyPressed[2] = false;
			} else if (keyCode == -3) {
				keyPressed[4] = false;
			} else if (keyCode == -4) {
				keyPressed[6] = false;
			} else if (keyCode == -5 || keyCode == 10) {
				keyPressed[5] = false;
				keyReleased[5] = true;
			} else if (keyCode == -6 || keyCode == -21) {
				keyPressed[12] = false;
				keyReleased[12] = true;
			} else if (keyCode == -7 || keyCode == -22) {
				keyPressed[13] = false;
				keyReleased[13] = true;
			}

		}

		/// <summary>
		/// True once 800 ms or more have passed since the last key or pointer press.
		/// </summary>
		public static bool IsPressTimedOut() {
			return (System.DateTime.Now.Ticks - 621355968000000000) / 10000 - lastTimePress >= 800;
		}

		/// <summary>
		/// A press starts a potential click and stores both the press origin and the current
		/// pointer position.
		/// </summary>
		protected internal override void onPointerPressed(int x, int y) {
			IsPointerDown = true;
			IsPointerClick = true;

			lastTimePress = (System.DateTime.Now.Ticks - 621355968000000000) / 10000;

			PressX = x;
			PressY = y;

			PointerX = x;
			PointerY = y;
		}

		protected internal override void onPointerDragged(int x, int y) {

			// Moving 10 px or more from the press point on either axis turns the gesture into a
			// drag. For a press at (100, 100), a drag to (109, 95) is still a click, but (110,
			// 100) is not.
			if ((CRes.abs(x - PressX) >= 10) || ((CRes.abs(y - PressY) >= 10))) {
				IsPointerClick = false;

			}
			PointerX = x;
			PointerY = y;

			// Pre-increments, so the first drag after start writes slot 1 and the index cycles 1,
			// 2, 3, 0.
			if ((++dragIndex) > 3)
				dragIndex = 0;
			DragPoints[dragIndex] = new model.Point(x, y);

		}

		/// <summary>
		/// Clears the soft-key focus and keeps the release position, so hit tests see where the
		/// finger lifted.
		/// </summary>
		protected internal override void onPointerReleased(int x, int y) {
			IsPointerDown = false;
			isPointerJustRelease = true;

			screen.CScreen.SoftKeyFocus = -1;
			PointerX = x;
			PointerY = y;
		}

		/// <summary>
		/// Converts the pointer to world coordinates by adding the game camera offset, then tests
		/// while held or just released. Bounds are inclusive, so px 10 with width 20 matches x from
		/// 10 through 30.
		/// </summary>
		public static bool IsPointerInRect(int px, int py, int pw, int ph) {
			int real_x = PointerX + screen.GameScr.CameraX;
			int real_y = screen.GameScr.CameraY + PointerY;
			return (IsPointerDown || isPointerJustRelease) && (real_x >= px && real_x <= px + pw) && (real_y >= py)
					&& (real_y <= py + ph);
		}

		/// <summary>
		/// Same inclusive test, but offset by the given panel's scroll position instead of the
		/// camera.
		/// </summary>
		public static bool IsPointerInRectOffset(int px, int py, int pw, int ph, Auth.PanelDrawer pos) {
			int real_x = PointerX + pos.ScrollOffsetX;
			int real_y = pos.ScrollOffset + PointerY;
			return (IsPointerDown || isPointerJustRelease) && (real_x >= px && real_x <= px + pw) && (real_y >= py)
					&& (real_y <= py + ph);
		}

		/// <summary>
		/// Screen-space test with no offset; matches IsPointerInArea.
		/// </summary>
		public static bool IsPointerInRectStrict(int px, int py, int pw, int ph) {
			return (IsPointerDown || isPointerJustRelease) && (PointerX >= px && PointerX <= px + pw) && (PointerY >= py) && (PointerY <= py + ph);
		}

		/// <summary>
		/// Called to end a frame's input: clears hold flags and the just-released pointer state.
		/// </summary>
		public static void ClearKeyHold() {
			for (int i = 0; i < 14; i++) {
				keyHold[i] = false;
			}

			isPointerJustRelease = false;
		}

		public static void ClearKeyPressed() {
			for (int i = 0; i < 14; i++) {
				keyPressed[i] = false;
			}
		}

		/// <summary>
		/// Reuses one mGraphics wrapper and points it at this frame's Graphics. The screen is
		/// skipped while paused, but notices, the dialog or menu, and the debug bar still draw.
		/// </summary>
		protected internal override void paint(javax.microedition.lcdui.Graphics g) {
			mGraphics g2 = canvasGraphics;
			g2.BaseGraphics = g;
			{
				try {
					if (curScr != null && !IsPaused) {
						curScr.paint(g2);
						g2.setClip(0, 0, ScreenWidth, ScreenHeight);
					}
					// Undoes any translation left by the screen's paint, so overlays draw in
					// screen coordinates.
					g2.translate(-g2.TranslateX, -g2.TranslateY);
					g2.setClip(0, 0, ScreenWidth, ScreenHeight);
					screen.Notice.paint(g2);
					if (ActiveDialog != null) {
						ActiveDialog.Paint(g2);
					} else if (MenuScreen.IsActive) {
						MenuScreen.Draw(g2);
					}
					screen.GameScr.ApplyCameraClip(g2);
					// The debug ticker only scrolls when its text is wider than the screen. It
					// moves 1 px per paint and restarts at the right edge once below -440.
					if (IsShowingDebug) {
						if (mFont.Tahoma7BYellow.getWidth(model.CString.iB) > ScreenWidth) {
							if (--tickerX < -440) {
								tickerX = ScreenWidth;
							}
						}
						g2.setColor(0x000000);
						g2.fillRect(0, 0, ScreenWidth, 16);
						mFont.Tahoma7BYellow.drawString(g2, model.CString.iB, tickerX + 20, 3, 0);
						g2.drawImage(DebugImage, 0, 0, 0);
					}
				} catch (Exception e) {
					SupportClass.WriteStackTrace(e);
				}
			}
			return;
		}

		/// <summary>
		/// Restores the 500-character limit on every input field (case 88836 lowers it to 6) and
		/// closes the active dialog.
		/// </summary>
		public static void ResetDialogInput() {
			CCanvas.InputDialog.Field.MaxTextLength = 500;
			CCanvas.TextDialog.FirstField.MaxTextLength = 500;
			CCanvas.TextDialog.SecondField.MaxTextLength = 500;
			CCanvas.ActiveDialog = null;
		}

		/// <summary>
		/// Shows DialogBox with a single middle command whose action 8882 closes it in perform.
		/// </summary>
		public static void ShowMessage(string message) {
			CCanvas.DialogBox.SetContent(message, null, new model.Command(model.CString.au, CCanvas.instance, 8882, null), null);
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		/// <summary>
		/// Like ShowMessage but with a different label and the loading icon, which is used while
		/// waiting for a server reply.
		/// </summary>
		public static void ShowMessageWithClose(string message) {
			CCanvas.DialogBox.SetContent(message, null, new model.Command(model.CString.bg, CCanvas.instance, 8882, null), null);
			CCanvas.ActiveDialog = CCanvas.DialogBox;

			CCanvas.DialogBox.ShowLoadingIcon = true;
		}
		public static void ShowDefaultMessage() {
			CCanvas.ShowMessageWithClose(model.CString.t);
		}
		/// <summary>
		/// Shows the default text with no commands, only a CloseCountdown of 500 and the loading
		/// icon.
		/// </summary>
		public static void ShowNoticeDialog() {
			CCanvas.DialogBox.CloseCountdown = 500;
			CCanvas.DialogBox.SetContent(model.CString.t, null, null, null);
			CCanvas.ActiveDialog = CCanvas.DialogBox;
			CCanvas.DialogBox.ShowLoadingIcon = true;
		}

		/// <summary>
		/// The left command carries url to action 8881; the right command closes with 8882.
		/// </summary>
		public void ShowConfirmDialog(string okLabel, string cancelLabel, string url, string message) {
			CCanvas.DialogBox.SetContent(message, new model.Command(okLabel, this, 8881, url), null, new model.Command(cancelLabel, this, 8882, null));
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		/// <summary>
		/// Packs the boxed short amount and the content string into a vector. Case 8883 unboxes
		/// element 0 as short and element 1 as string, so the types and order must match.
		/// </summary>
		public void ShowSmsDialog(string okLabel, string cancelLabel, short amount, string content, string message) {
			ElementVector<object> values;
			(values = new ElementVector<object>()).addElement(amount);
			values.addElement(content);
			CCanvas.DialogBox.SetContent(message, new model.Command(okLabel, this, 8883, values), null, new model.Command(cancelLabel, this, 8882, null));
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		public static void ShowMessageWithAction(string message, int actionId, object data) {
			CCanvas.DialogBox.SetContent(message, null, new model.Command(model.CString.au, CCanvas.instance, actionId, null, CCanvas.ScreenWidth / 2 - 35, CCanvas.ScreenHeight - 50), null);
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		/// <summary>
		/// Left and middle commands both fire the accept action with the same data; the middle one
		/// has an empty label.
		/// </summary>
		public static void ShowAcceptDialog(string message, int acceptAction, object acceptData, int cancelAction, object cancelData) {
			CCanvas.DialogBox.SetContent(message, new model.Command(model.CString.ae, CCanvas.instance, acceptAction, acceptData), new model.Command("", CCanvas.instance, acceptAction, acceptData),
					new model.Command(model.CString.ar, CCanvas.instance, cancelAction, cancelData));
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		public static void ShowMenuDialog(string message, model.Command left, model.Command right) {
			CCanvas.DialogBox.SetContent(message, left, null, right);
			CCanvas.ActiveDialog = CCanvas.DialogBox;
		}

		/// <summary>
		/// Prefixes the path with "/x" and the zoom level, so "/u/f.png" at zoom 2 loads
		/// "/x2/u/f.png". An IOException is logged and gives null, which callers must allow for.
		/// </summary>
		public static Image loadImage(string name) {
			name = "/x" + mGraphics.zoomLevel + name;
			SupportClass.WriteLine("Load image: " + name);
			try {
				return javax.microedition.lcdui.Image.createImage(name);
			} catch (System.IO.IOException e) {
				SupportClass.WriteLine("Load Err");
				SupportClass.WriteStackTrace(e);
			}
			return null;
		}
		/// <summary>
		/// Side 1 uses slot 0 and any other side uses slot 1. Returns false when low graphics is on
		/// or that slot is still animating; otherwise starts the slot at frame 0 at (x, y).
		/// </summary>
		public bool TryQueueCloud(int side, int x, int y) {
			if (IsLowGraphics) {
				return false;
			}
			side = (side == 1) ? 0 : 1;
			if (effectFrame[side] != -1) {
				return false;
			}
			effectFrame[side] = 0;
			effectX[side] = x;
			effectY[side] = y;
			return true;
		}

		/// <summary>
		/// Loads three weather images and sets both weather slots to free (-1), unless low graphics
		/// is on.
		/// </summary>
		private static void LoadWeatherImages() {
			if (!IsLowGraphics) {
				weatherImages = new Image[3];
				for (int i = 0; i < 3; i++) {
					weatherImages[i] = loadImage("/e/w" + i + ".png");
				}
				weatherX = new int[2];
				weatherY = new int[2];
				weatherFrame = new int[2];
				weatherFrame[0] = (weatherFrame[1] = -1);
			}
			return;
		}

		/// <summary>
		/// Takes slot 0 if it's free, otherwise slot 1, and returns false when both are busy.
		/// </summary>
		public static bool TryQueueEffect(int x, int y) {
			if (IsLowGraphics) {
				return false;
			}
			int slot = ((weatherFrame[0] == -1) ? 0 : 1);
			if (weatherFrame[slot] != -1) {
				return false;
			}
			weatherFrame[slot] = 0;
			weatherX[slot] = x;
			weatherY[slot] = y;
			return true;
		}

		/// <summary>
		/// Advances each active effect one frame. Slot 0 drifts left and slot 1 right, and both
		/// rise 1 px. After frame 4 the slot goes back to -1, so only frames 0 to 4 are ever drawn.
		/// </summary>
		public void UpdateEffects() {
			if (!IsLowGraphics) {
				for (int i = 0; i < 2; i++) {
					if (effectFrame[i] != -1) {
						effectFrame[i]++;
						if (effectFrame[i] >= 5) {
							effectFrame[i] = -1;
						}
						if (i == 0) {
							effectX[i]--;
						} else {
							effectX[i]++;
						}
						effectY[i]--;
					}
				}
			}
		}

		/// <summary>
		/// World-space visibility test against the camera rectangle, with 30 px extra allowed below
		/// the bottom edge.
		/// </summary>
		public static bool IsPointInView(int x, int y) {
			return !(x < screen.GameScr.CameraX || x > screen.GameScr.CameraX + screen.GameScr.ScreenWidth || y < screen.GameScr.CameraY
					|| y > screen.GameScr.CameraY + screen.GameScr.ScreenHeight + 30);
		}

		/// <summary>
		/// Slot i draws from its own image set at its current frame, and only while the point is in
		/// view.
		/// </summary>
		public void DrawEffects(mGraphics g) {
			if (!IsLowGraphics) {
				for (int i = 0; i < 2; i++) {
					if (effectFrame[i] != -1 && IsPointInView(effectX[i], effectY[i])) {
						g.drawImage(effectImages[i][effectFrame[i]], effectX[i], effectY[i], 3);
					}
				}
			}
		}

		public static void DrawLoadingIcon(int x, int y, mGraphics g, bool flag) {
			// The icon strip holds 16x16 frames stacked vertically. nRun % 3 picks the source y of
			// 0, 16 or 32.
			g.drawRegion(CCanvas.loadingIconImage, 0, (CCanvas.nRun % 3) * 16, 16, 16, 0, x, y, 3);
		}

		/// <summary>
		/// Closes dialogs, stops music, unpauses and shows the account screen first, then resets
		/// game state. If a reset step throws, it is logged and the screen change still stands.
		/// </summary>
		public void ReturnToCharSelect() {
			CCanvas.ResetDialogInput();
			Music.stopAll();
			CCanvas.IsPaused = false;
			CCanvas.LoadingScreen.show();
			try {
				player.Char.g();
				screen.GameScr.o();
				screen.GameScr.b();
				screen.Notice.Reset();

				screen.GameScr.a(true);
				screen.GameScr.CameraX = 100;

				// Rebuilds the background from the tile map's stored state, after the camera is
				// moved to x 100.
				SetBackgroundType((int) Maps.TileMap.SignedState);

				screen.GameScr.BagItems.removeAllElements();
				screen.GameScr.FriendList.removeAllElements();
				screen.GameScr.PendingInvites.removeAllElements();
				screen.GameScr.Records.removeAllElements();
				player.Char.af = null;
			} catch (Exception e) {
				SupportClass.WriteStackTrace(e);
			}
		}

		public static bool IsPointerInArea(int x, int y, int width, int height) {
			return (IsPointerDown || isPointerJustRelease) && (PointerX >= x && PointerX <= x + width) && (PointerY >= y)
					&& (PointerY <= y + height);
		}

		/// <summary>
		/// Handles the action ids given to the commands built in this file and elsewhere. Most
		/// cases read the dialog fields before ResetDialogInput closes the dialog, then send one
		/// request.
		/// </summary>
		public void perform(int actionId, object data) {
			string text;
			short number;
			player.Char character;
			int value;
			model.Item[] items;
			switch (actionId) {
			// Cases 1608 and 16081 send the same two fields and differ only in the trailing byte
			// (0 or 1).
			case 1608:
				network.GameService.GetInstance().SendStringPairAndByteOpMinus21(CCanvas.TextDialog.FirstField.Text,
					CCanvas.TextDialog.SecondField.Text, (sbyte)0);
				CCanvas.ResetDialogInput();
				break;
			case 1700:
				network.GameService.GetInstance().SendShortStringByteOp92((short) 100,
					CCanvas.InputDialog.Field.Text, screen.GameScr.DialogType);
				CCanvas.ResetDialogInput();
				break;
			case 8881:
				text = (string) data;
				NinjaUtil.Ignore(text);
				ActiveDialog = null;
				break;
			// Closing a dialog while on the character-selection screen also runs the full reset in
			// ReturnToCharSelect.
			case 8882:
				if (CCanvas.curScr == screen.ChoseCharScr.instance) {
					ReturnToCharSelect();
				}
				ActiveDialog = null;
				break;
			case 8883: {
				number = (short) ((ElementVector<object>) data).elementAt(0);
				NinjaUtil.SendSms((string) ((ElementVector<object>) data).elementAt(1), number);
				ActiveDialog = null;
				break;
			}
			case 8884:
				CCanvas.ResetDialogInput();
				CCanvas.LoadingScreen.show();
				Music.stopAll();
				break;
			case 8885:
				GameMidlet.Instance.notifyDestroyed();
				break;
			case 8887:
				CCanvas.ResetDialogInput();
				value = (int) data;
				network.GameService.GetInstance().SendIntOp80(value);
				break;
			case 8888:
				value = (int) data;

				network.GameService.GetInstance().SendIntOp81(value);
				CCanvas.ResetDialogInput();
				break;
			case 8889:
				text = (string) data;
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendStringOp24(text);
				break;
			case 8890:
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendByteOp107((sbyte) data);
				break;
			case 16081:
				network.GameService.GetInstance().SendStringPairAndByteOpMinus21(CCanvas.TextDialog.FirstField.Text,
					CCanvas.TextDialog.SecondField.Text, (sbyte)1);
				CCanvas.ResetDialogInput();
				break;
			case 88810:
				value = (int) data;
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendIntOp44(value);
				break;
			case 88811:
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendEmptyOp56();
				break;

			case 88812:
				character = (player.Char) data;
				CCanvas.ResetDialogInput();

				network.GameService.GetInstance().SendIntOp66(character.playerId);
				break;
			case 88813:
				CCanvas.ResetDialogInput();
				items = (model.Item[]) data;
				network.GameService.GetInstance().SendItemIndexesOp19(items);
				break;

			case 88814:
				items = (model.Item[]) data;
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendItemIndexesOp20(items);
				break;
			case 88815:
				screen.GameScr.gI();
				screen.GameScr.SendUpgradeRequest();
				break;
			case 88816:
				network.GameService.GetInstance().SendTwoStringsOpMinus99(CCanvas.TextDialog.FirstField.Text,
					CCanvas.TextDialog.SecondField.Text);
				CCanvas.ResetDialogInput();
				break;

			// Sends the selected menu row with the acting NPC's id, or 0 when there is none.
			case 88817:
				if (player.Char.myChar().actNPC != null) {
					network.GameService.GetInstance().SendThreeBytesOp29(player.Char.myChar().actNPC.myInfo.id, MenuScreen.indexRow, 0);
				} else {
					network.GameService.GetInstance().SendThreeBytesOp29(0, MenuScreen.indexRow, 0);
				}
				break;

			case 88818:
				number = (short) data;
				network.GameService.GetInstance().SendShortAndStringOp92(number, CCanvas.InputDialog.Field.Text);
				CCanvas.ResetDialogInput();
				break;

			case 88819:
				number = (short) data;
				network.GameService.GetInstance().SendShortOp34(number);
				screen.GameScr.gI().ClearMessage();
				break;
			// With one item or none, the selected row is sent to the NPC at once. Otherwise each
			// item after the first becomes a submenu command (88821) that carries the selected
			// row. For example, {"A","B","C"} opens "B" and "C".
			case 88820: {
				string[] menuItems = (string[]) data;
				if (player.Char.myChar().actNPC == null) {
					return;
				}
				int selected = CCanvas.MenuScreen.indexRow;
				if (menuItems.Length <= 1) {
					effect.ChatEff.Create("", 1, player.Char.myChar().actNPC);
					network.GameService.GetInstance().SendThreeBytesOp29(player.Char.myChar().actNPC.myInfo.id, selected, 0);
					return;
				}
				ElementVector<model.Command> commands = new ElementVector<model.Command>();

				for (int i = 0; i < menuItems.Length - 1; ++i) {
					commands.addElement(new model.Command(menuItems[i + 1], CCanvas.instance, 88821, selected));
				}

				CCanvas.MenuScreen.Open(commands);
				return; }
			// Sends the NPC id, the row picked in the first menu, and the current submenu row as
			// the third value.
			case 88821: {
				int menuId = (int) data;
				effect.ChatEff.Create("", 1, player.Char.myChar().actNPC);
				network.GameService.GetInstance().SendThreeBytesOp29(player.Char.myChar().actNPC.myInfo.id, menuId,
					CCanvas.MenuScreen.indexRow);
				return; }
			case 88822:
				effect.ChatEff.Create("", 1, player.Char.myChar().actNPC);
				network.GameService.GetInstance().SendThreeBytesOp29(player.Char.myChar().actNPC.myInfo.id,
					CCanvas.MenuScreen.indexRow, 0);
				break;
			case 88823:
				ShowMessage(model.CString.bW);
				break;
			case 88824:
				ShowMessage(model.CString.bX);
				break;
			case 88825:
				text = model.CString.hn;
				ShowMessage(model.CString.hn);

				break;
			case 88826:
				text = model.CString.hp;
				ShowMessage(model.CString.hp);
				break;

			case 88827:
				ShowMessage(model.CString.ho);
				break;

			case 88828:
				ShowMessage(model.CString.hq);
				break;

			// An empty field returns without closing the dialog; otherwise the text is sent and
			// the waiting dialog is shown.
			case 88829:
				if ((text = InputDialog.Field.Text).Equals(""))
					return;
				network.GameService.GetInstance().SendStringAndIntOpMinus97(text, (int) data);
				ShowMessageWithClose(model.CString.t);
				break;
			case 88830:
				value = (int) data;
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendIntOpMinus62(value);
				break;

			case 88831:
				value = (int) data;
				CCanvas.ResetDialogInput();
				network.GameService.GetInstance().SendIntOpMinus60(value);
				break;

			case 88832:
				text = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();

				if (text.Equals(""))
					break;

				network.GameService.GetInstance().SendStringOpMinus95(text);
				break;
			// The amount must parse, be 0 or more, and be no more than the character's xu;
			// otherwise a banner is shown. Parse errors are ignored without a message.
			case 88833:
				text = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();

				if (text.Equals(""))
					break;
				try {
					int coins = int.Parse(text);
					if (player.Char.myChar().xu >= coins && coins >= 0) {
						network.GameService.GetInstance().SendIntOpMinus90(coins);
					} else {
						screen.ScrollBanner.ShowWithFont(model.CString.hr, 20, mFont.Tahoma7Yellow);
					}

				} catch (Exception) {
				}
				break;

			// Only a parsed count above 0 is sent; empty or unparsable text sends nothing.
			case 88834:
				text = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();

				if (text.Equals(""))
					break;
				try {
					int count;
					if ((count = int.Parse(text)) <= 0) {
						break;
					}

					network.GameService.GetInstance().SendIntOpMinus89(count);
				} catch (Exception) {
				}
				break;
			// Quantity must be above 0 and strictly below the stack's numb: with numb 5, values 1
			// to 4 are sent and anything else shows an error message.
			case 88835:
				int index = int.Parse((string) data);
				int quantity = int.Parse(InputDialog.Field.Text);
				ActiveDialog = null;
				if (quantity > 0 && quantity < player.Char.myChar().bagItems[index].numb) {
					network.GameService.GetInstance().SendByteAndIntOpMinus85(index, quantity);
				} else {
					ShowMessage(model.CString.hs);
				}

				break;
			// Limits the field to 6 characters and asks for a code whose command comes back as
			// 888361.
			case 88836:
				InputDialog.Field.MaxTextLength = 6;
				InputDialog.Show(model.CString.gR, new model.Command(model.CString.bf, CCanvas.instance, 888361, null), 1);
				break;

			case 88837:
				text = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();
				try {
					network.GameService.GetInstance().SendIntOpMinus103Alt(int.Parse(text.Trim()));
				} catch (Exception) {
				}
				break;

			// Both trimmed fields need 6 or more characters and must parse to 99999 or more.
			// "123456" and "100000" are sent; "099998" passes the length check but fails the value
			// check and shows gN.
			case 88838: {
				string firstText = TextDialog.FirstField.Text.Trim();
				string secondText = TextDialog.SecondField.Text.Trim();
				CCanvas.ResetDialogInput();
				if (firstText.Length >= 6 && secondText.Length >= 6) {
					try {
						int secondValue;
						value = int.Parse(firstText);
						if ((secondValue = int.Parse(secondText)) >= 99999 && value >= 99999) {
							network.GameService.GetInstance().SendTwoIntsOpMinus104(value, secondValue);
							break;
						}
						ShowMessage(model.CString.gN);
					} catch (Exception) {
						ShowMessage(model.CString.gM);
					}
					break;
				}
				ShowMessage(model.CString.gL);
				break; }
			// Only checks that the text parses as an int, then asks for confirmation. Accept
			// carries the text to 888391, and cancel closes with 8882.
			case 88839:
				text = InputDialog.Field.Text;
				ResetDialogInput();
				try {
					int.Parse(text);
					ShowAcceptDialog(model.CString.hu, 888391, text, 8882, null);
				} catch (Exception) {
					screen.ScrollBanner.ShowWithFont(model.CString.gO, 20, mFont.Tahoma7Yellow);
				}
				break;
			case 88840:
				character = (player.Char) data;
				ResetDialogInput();
				network.GameService.GetInstance().SendIntOp99(character.playerId);
				break;
			case 88841:
				character = (player.Char) data;
				ResetDialogInput();
				network.GameService.GetInstance().SendIntOp106(character.playerId);
				break;
			case 88842:
				network.GameService.GetInstance().SendEmptyOpMinus68();
				break;
			case 88843:
				string characterName = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();
				if (characterName.Equals("")) {
					ShowMessage(model.CString.ht);
					break;
				}
				network.GameService.GetInstance().SendSelectedStringOpMinus61(characterName);

				break;
			// Sends the field text with the short from data and drops PendingImage.
			case 888181:
				number = (short) data;
				network.GameService.GetInstance().SendShortAndStringOp118(number, InputDialog.Field.Text);
				PendingImage = null;
				CCanvas.ResetDialogInput();
				break;
			// A code of at least 6 characters is parsed and sent, and a parse failure shows gM;
			// shorter input shows gL.
			case 888361: {
				string code = InputDialog.Field.Text;
				CCanvas.ResetDialogInput();
				if (code.Length >= 6 && !code.Equals("")) {
					try {
						network.GameService.GetInstance().SendIntOpMinus105Alt(int.Parse(code));
					} catch (Exception) {
						CCanvas.ShowMessage(model.CString.gM);
					}
					break;
				}
				ShowMessage(model.CString.gL);
				break; }
			// Second step of 88839: parses the confirmed text and sends it, ignoring parse errors.
			case 888391:
				try {
					ResetDialogInput();
					value = int.Parse((string) data);
					network.GameService.GetInstance().SendIntOpMinus102(value);
				} catch (Exception) {
				}
				break;
			// Explicit no-op action.
			case 8886:
				return;
			}
		}
	}
}
