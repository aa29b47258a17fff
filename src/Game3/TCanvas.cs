/*
 * Runs the game on an XNA Game loop while exposing a canvas-style callback interface: subclasses
 * implement the abstract init, load, update, paint and pointer and key handlers, and this class
 * calls them. The constructor picks a back-buffer size from the stored "bounds" setting, fixes the
 * frame time and calls GameMidlet.initGame. Initialize then runs init, and LoadContent measures
 * the viewport, sets the shared mGraphics.zoomLevel and only then builds Graphics and runs load.
 * Each Update runs the subclass update and then turns mouse, touch and keyboard state into press,
 * drag and release callbacks in zoom-divided coordinates, comparing with the previous frame so a
 * held key gives one press and one release. Draw wraps paint between Graphics.Begin and End.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using javax.microedition.lcdui;
using Library;

namespace Game3
{
    public abstract class TCanvas : Game
    {
        /// <summary>
        /// Set by the constructor to the canvas being built, so static code can reach the running
        /// instance.
        /// </summary>
        public static TCanvas instance;
        public static bool bRun;
        /// <summary>
        /// Viewport size in device pixels, set in LoadContent; ScaledWidth and ScaledHeight and the
        /// mouse-release bounds test read these.
        /// </summary>
        public static int realHeight;
        public static int realWidth;

        /// <summary>
        /// Frames per second for the fixed time step: 1000f / 25 gives a 40 ms target frame.
        /// </summary>
        public static int FPS = 25;
        /// <summary>
        /// Stored screen-size choice, -1 until the constructor loads it: 3 selects 1024x768, 1
        /// selects 480x320, and any other value selects 640x480.
        /// </summary>
        public static int bounds = -1;
        public GraphicsDeviceManager graphicsMNG;
        public Graphics Graphics;
        /// <summary>
        /// True from a left-button press until its release is reported, so each press is matched by
        /// one onPointerReleased.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Last pointer position in logical coordinates; the release sent when the window goes
        /// inactive reuses it.
        /// </summary>
        private int mouseX = -1;
        private int mouseY = -1;
        /// <summary>
        /// Key codes from Convert that were down in the previous frame; it starts empty, so keys
        /// already held in the first frame are reported as pressed.
        /// </summary>
        private int[] oldState = new int[0];
        /// <summary>
        /// Touches from the previous active frame, kept so touches still down can be released when
        /// the window goes inactive.
        /// </summary>
        private TouchCollection tOldState;
        protected internal abstract void onPointerDragged(int x, int y);
        protected internal abstract void onPointerPressed(int x, int y);
        protected internal abstract void onPointerReleased(int x, int y);
        protected internal abstract void onKeyPressed(int keyCode);
        protected internal abstract void onKeyReleased(int keyCode);
        protected internal abstract void init();
        protected internal abstract void load();
        protected internal abstract void paint(Graphics g);
        protected internal abstract void update();

        public TCanvas()
        {
            TCanvas.instance = this;
            this.graphicsMNG = new GraphicsDeviceManager(this);
            // A negative value means nothing was stored; 2 is then saved, so later runs read it
            // back and get the 640x480 default branch.
            TCanvas.bounds = Library.Rms.loadRMSInt("bounds");
            if (TCanvas.bounds < 0)
            {
                Library.Rms.saveRMSInt("bounds", TCanvas.bounds = 2);
            }
            if (TCanvas.bounds == 3)
            {
                this.graphicsMNG.PreferredBackBufferWidth = 1024;
                this.graphicsMNG.PreferredBackBufferHeight = 768;
            }
            else if (TCanvas.bounds == 1)
            {
                this.graphicsMNG.PreferredBackBufferWidth = 480;
                this.graphicsMNG.PreferredBackBufferHeight = 320;
            }
            else
            {
                this.graphicsMNG.PreferredBackBufferWidth = 640;
                this.graphicsMNG.PreferredBackBufferHeight = 480;
            }
            this.graphicsMNG.SynchronizeWithVerticalRetrace = true;
            this.graphicsMNG.ApplyChanges();
            // A fixed time step makes XNA call Update at the FPS rate rather than as fast as
            // possible.
            base.IsFixedTimeStep = true;
            base.TargetElapsedTime = TimeSpan.FromMilliseconds((double)(1000f / (float)TCanvas.FPS));
            base.IsMouseVisible = true;
            base.Window.Title = "PeltaRa";
            base.Content.RootDirectory = "Content";
            // Runs before Initialize and LoadContent, so the agent, provider and server-override
            // text and the network message handler are ready before init or load is called.
            GameMidlet.initGame();
            base.Exiting += exitHandler;
        }

        /// <summary>
        /// Wired to Exiting in the constructor, so it also runs when Escape calls Exit: it stops
        /// the auto manager, closes the network session, stops all music and deletes the "inUse"
        /// record.
        /// </summary>
        public void exitHandler(object sender, EventArgs someArgs)
        {
            SupportClass.WriteLine("Exit");
            player.AutoMNG.Instance.end();
            network.Session_ME.GetInstance().close();
            Music.stopAll();
            Rms.deleteRMS("inUse");
        }
        public static string PlatformName
        {
            get
            {
                return "WindowPC";
            }
        }

        public virtual int ScaledHeight
        {
            get
            {
                // Whole zoomed rows plus the leftover rows, e.g. 770 at zoom 3 gives 256 + 2 =
                // 258.
                return TCanvas.realHeight / mGraphics.zoomLevel + TCanvas.realHeight % mGraphics.zoomLevel;
            }
        }

        public virtual int ScaledWidth
        {
            get
            {
                // Same rule for columns, e.g. 1024 at zoom 3 gives 341 + 1 = 342.
                return TCanvas.realWidth / mGraphics.zoomLevel + TCanvas.realWidth % mGraphics.zoomLevel;
            }
        }

        protected override void Initialize()
        {
            // Subclass init runs before base.Initialize, which in XNA is what leads to
            // LoadContent, so init runs before Graphics exists and before zoomLevel is chosen.
            this.init();
            base.Initialize();
        }
        protected override void LoadContent()
        {
            TCanvas.realWidth = base.GraphicsDevice.Viewport.Width;
            TCanvas.realHeight = base.GraphicsDevice.Viewport.Height;
            // The zoom must be set before Graphics and load(), since every position, size and
            // image measure taken through mGraphics is multiplied or divided by it.
            this.checkZoomLevel(TCanvas.realWidth, TCanvas.realHeight);
            CRes.println("RealW " + TCanvas.realWidth + " RealH " + TCanvas.realHeight + " Zoom=" + Library.mGraphics.zoomLevel);
            this.Graphics = new Graphics(base.GraphicsDevice);
            this.load();
        }
        protected override void UnloadContent()
        {
        }
        /// <summary>
        /// Maps each pressed XNA key to an int code at the same array position; keys with no
        /// mapping give 0, which UpdateInput skips. Back, Enter, arrows, F1 and F2 get fixed codes;
        /// letters, digits and a few punctuation keys give character codes.
        /// </summary>
        public int[] Convert(Keys[] keys)
        {
            int[] array = new int[keys.Length];
            // Shift is read once for the whole set: with it held, letters stay upper case and
            // top-row digits become other characters; without it every non-special result goes
            // through char.ToLower.
            bool flag = keys.Contains<Keys>(Keys.LeftShift) || keys.Contains<Keys>(Keys.RightShift);
            for (int i = 0; i < keys.Length; i++)
            {
                Keys keys2 = keys[i];
                int num = 0;
                if (keys2 == Keys.Back)
                {
                    num = 19;
                }
                else if (keys2 == Keys.Enter)
                {
                    num = -5;
                }
                else if (keys2 == Keys.Up)
                {
                    num = -1;
                }
                else if (keys2 == Keys.Down)
                {
                    num = -2;
                }
                else if (keys2 == Keys.Left)
                {
                    num = -3;
                }
                else if (keys2 == Keys.Right)
                {
                    num = -4;
                }
                else if (keys2 == Keys.F1)
                {
                    num = -6;
                }
                else if (keys2 == Keys.F2)
                {
                    num = -7;
                }
                else
                {
                    if (keys2 >= Keys.A && keys2 <= Keys.Z)
                    {
                        // First character of the Keys name, e.g. Keys.Q gives 'Q', lowered to 'q'
                        // below when Shift is up.
                        num = keys2.ToString()[0];
                    }
                    else if (keys2 >= Keys.NumPad0 && keys2 <= Keys.NumPad9)
                    {
                        // Offset from NumPad0 printed as a digit, e.g. NumPad7 gives 7, whose text
                        // "7" yields the code of '7'.
                        num = (keys2 - Keys.NumPad0).ToString()[0];
                    }
                    else if (keys2 >= Keys.D0 && keys2 <= Keys.D9)
                    {
                        num = (keys2 - Keys.D0).ToString()[0];
                        if (flag)
                        {
                            // Shift replaces each top-row digit with a fixed character code; the
                            // numpad branch above gets no such remap.
                            switch (num)
                            {
                                case '1':
                                    num = 33;
                                    break;
                                case '2':
                                    num = 64;
                                    break;
                                case '3':
                                    num = 35;
                                    break;
                                case '4':
                                    num = 36;
                                    break;
                                case '5':
                                    num = 37;
                                    break;
                                case '6':
                                    num = 94;
                                    break;
                                case '7':
                                    num = 38;
                                    break;
                                case '8':
                                    num = 42;
                                    break;
                                case '9':
                                    num = 40;
                                    break;
                                case '0':
                                    num = 41;
                                    break;
                            }
                        }
                    }
                    else if (keys2 == Keys.OemPeriod)
                    {
                        num = 46;
                    }
                    else if (keys2 == Keys.OemTilde)
                    {
                        num = 39;
                    }
                    else if (keys2 == Keys.Space)
                    {
                        // num is still 0 in this branch, so += yields the same value as =.
                        num += 32;
                    }
                    else if (keys2 == Keys.OemMinus)
                    {
                        num += 45;
                    }
                    else if (keys2 == Keys.OemPlus)
                    {
                        num += 43;
                    }
                    else if (keys2 == Keys.OemQuestion && flag)
                    {
                        num += 63;
                    }
                    // Applies to every non-special code; values with no lower-case form, 0
                    // included, come back unchanged.
                    if (!flag)
                    {
                        num = (int)char.ToLower((char)num);
                    }
                }
                array[i] = num;
            }
            return array;
        }
        /// <summary>
        /// When the window is inactive only releases are sent, for the held mouse button, touches
        /// and keys, so nothing stays down while focus is away; when active it handles mouse, then
        /// Escape, touches and keyboard in that order.
        /// </summary>
        private void UpdateInput()
        {
            MouseState mouseState = Mouse.GetState();
            TouchCollection state = TouchPanel.GetState();
            KeyboardState keyboardState = Keyboard.GetState();
            if (!base.IsActive)
            {
                if (this.mouseDown)
                {
                    this.onPointerReleased(this.mouseX, this.mouseY);
                    this.mouseDown = false;
                }
                foreach (TouchLocation current in this.tOldState)
                {
                    if (current.State == TouchLocationState.Pressed || current.State == TouchLocationState.Moved)
                    {
                        // Touch positions are divided by the zoom like mouse positions, so
                        // handlers always see logical coordinates.
                        this.onPointerReleased((int)current.Position.X / mGraphics.zoomLevel, (int)current.Position.Y / mGraphics.zoomLevel);
                    }
                }
                if (this.oldState.Length != 0)
                {
                    for (int i = 0; i < this.oldState.Length; i++)
                    {
                        int keyCode = this.oldState[i];
                        if (keyCode != 0)
                        {
                            this.onKeyReleased(keyCode);
                        }
                    }
                    // Clearing the set means keys still held when focus returns are reported as
                    // new presses.
                    this.oldState = new int[0];
                }
            }
            else
            {
                if (this.mouseDown)
                {
                    this.mouseX = mouseState.X / mGraphics.zoomLevel;
                    this.mouseY = mouseState.Y / mGraphics.zoomLevel;
                    // A release counts only with the cursor inside the viewport; a release outside
                    // keeps mouseDown set and reports a drag, and the release is sent on a later
                    // frame once the cursor is back inside.
                    if (mouseState.LeftButton == ButtonState.Released && mouseState.X <= TCanvas.realWidth && mouseState.Y <= TCanvas.realHeight)
                    {
                        this.mouseDown = false;
                        this.onPointerReleased(this.mouseX, this.mouseY);
                    }
                    else
                    {
                        this.onPointerDragged(this.mouseX, this.mouseY);
                    }
                }
                else
                {
                    if (mouseState.LeftButton == ButtonState.Pressed)
                    {
                        // Fires once per click; later frames with the button held take the
                        // mouseDown branch and report drags.
                        this.mouseDown = true;
                        this.mouseX = mouseState.X / mGraphics.zoomLevel;
                        this.mouseY = mouseState.Y / mGraphics.zoomLevel;
                        this.onPointerPressed(this.mouseX, this.mouseY);
                    }
                }
                if (keyboardState.IsKeyDown(Keys.Escape))
                {
                    // Exit raises Exiting, so exitHandler runs.
                    base.Exit();
                }
                foreach (TouchLocation current2 in state)
                {
                    if (current2.State == TouchLocationState.Pressed)
                    {
                        this.onPointerPressed((int)current2.Position.X / mGraphics.zoomLevel, (int)current2.Position.Y / mGraphics.zoomLevel);
                    }
                    else
                    {
                        if (current2.State == TouchLocationState.Moved)
                        {
                            this.onPointerDragged((int)current2.Position.X / mGraphics.zoomLevel, (int)current2.Position.Y / mGraphics.zoomLevel);
                        }
                        else
                        {
                            if (current2.State == TouchLocationState.Released)
                            {
                                this.onPointerReleased((int)current2.Position.X / mGraphics.zoomLevel, (int)current2.Position.Y / mGraphics.zoomLevel);
                            }
                        }
                    }
                }
                // Kept only for the inactive branch, which releases any touch still pressed or
                // moved.
                this.tOldState = state;
                Keys[] pressedKeys = keyboardState.GetPressedKeys();
                int[] array = this.Convert(pressedKeys);
                for (int j = 0; j < array.Length; j++)
                {
                    int num = array[j];
                    // A code is reported pressed only if it was not down last frame, e.g. holding
                    // A for many frames gives one onKeyPressed until it is released.
                    if (num != 0 && !this.oldState.Contains(num))
                    {
                        this.onKeyPressed(num);
                    }
                }
                for (int k = 0; k < this.oldState.Length; k++)
                {
                    int num2 = this.oldState[k];
                    // Codes down last frame but absent now are released; 0 entries from unmapped
                    // keys are skipped in both passes.
                    if (num2 != 0 && !array.Contains(num2))
                    {
                        this.onKeyReleased(num2);
                    }
                }
                this.oldState = array;
            }
        }
        protected override void Update(GameTime gameTime)
        {
            // Input callbacks fire after this frame's update, so their effects are first seen by
            // update on the next frame.
            this.update();
            this.UpdateInput();
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            // The back buffer keeps no earlier frame here, so each frame starts from black.
            base.GraphicsDevice.Clear(Color.Black);
            // paint draws through the shared Graphics only between Begin and End.
            this.Graphics.Begin();
            this.paint(this.Graphics);
            this.Graphics.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Picks mGraphics.zoomLevel from the viewport in up to three steps: divide by 4 when at
        /// least 1280x960, then by 3 when the result is at least 720x960 or 960x720, then by 2 when
        /// it is still larger than 400x600 or 600x400. Each step divides the size left by the
        /// earlier one, but zoomLevel takes that step's own factor, not the product; with no step
        /// taken the level keeps its earlier value. E.g. 1024x768 takes the 3 step (341x256) and
        /// ends at 3, 640x480 takes the 2 step, and 1920x1080 takes the 4 step (480x270) and ends
        /// at 4.
        /// </summary>
        private void checkZoomLevel(int width, int height)
        {
            int widthZoom;
            int heightZoom;
            if (width >= 1280 && height >= 960)
            {
                widthZoom = width / 4;
                heightZoom = height / 4;
                mGraphics.zoomLevel = 4;
            }
            else
            {
                widthZoom = width;
                heightZoom = height;
            }
            if (widthZoom >= 720 && heightZoom >= 960)
            {
                width = widthZoom / 3;
                height = heightZoom / 3;
                mGraphics.zoomLevel = 3;
            }
            else
            {
                width = widthZoom;
                height = heightZoom;
                if (widthZoom >= 960 && heightZoom >= 720)
                {
                    width = widthZoom / 3;
                    height = heightZoom / 3;
                    mGraphics.zoomLevel = 3;
                }
            }
            if (width > 400 && height > 600)
            {
                width /= 2;
                height /= 2;
                mGraphics.zoomLevel = 2;
                // Returning here stops the landscape test below from halving the size a second
                // time.
                return;
            }
            if (width > 600 && height > 400)
            {
                width /= 2;
                height /= 2;
                mGraphics.zoomLevel = 2;
            }
        }

        /// <summary>
        /// Reports pointer support regardless of which devices are attached.
        /// </summary>
        public virtual bool hasPointerEvents()
        {
            return true;
        }
    }
}
