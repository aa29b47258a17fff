/*
 * Wraps a texture as a drawable image, either fixed, loaded from a resource, bytes or pixel ints,
 * or editable, backed by a render target. An editable image gets its own Graphics when made, and
 * making it also points the device at that render target. Drawing then goes into the image until
 * Graphics.ResetTarget restores the screen. Pixel ints cross to and from the texture through
 * SwapRedBlue.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Library;
using Game3;

namespace javax.microedition.lcdui
{
	public class Image
	{
		/// <summary>
		/// When true, Texture is the render target and Graphics is set; when false, Texture is the
		/// loaded image and Graphics stays null.
		/// </summary>
		bool isMultable;

		Texture2D image;

		RenderTarget2D rTarget = null;
		mGraphics graphics = null;

		private void createGraphics()
		{
			// A fixed image gets no Graphics, and the device target is left unchanged.
			if (!this.isMultable) {
				return;
			}
			GraphicsDevice d = TCanvas.instance.GraphicsDevice;
			d.SetRenderTarget (rTarget);
			this.graphics = new mGraphics (new Graphics (d));
		}

		public static Image createImage(int w, int h){
			Image rimg = new Image{ isMultable = true, rTarget = new RenderTarget2D(TCanvas.instance.GraphicsDevice, w, h) };
			rimg.createGraphics ();
			return rimg;
		}

		public static Image createImage2(int w, int h){
			// The target is made larger by mGraphics.zoomLevel in each direction; with a zoom of
			// 2, a 10 by 10 request gives 20 by 20.
			Image rimg = new Image{ isMultable = true, rTarget = new RenderTarget2D(TCanvas.instance.GraphicsDevice, w * mGraphics.zoomLevel, h * mGraphics.zoomLevel) };
			rimg.createGraphics ();
			return rimg;
		}

		public static Image createImage(String name){
			return new Image{ isMultable = false, image = Texture2D.FromStream (TCanvas.instance.GraphicsDevice, Rms.getResourceAsStream (name)) };
		}

		public static Image createImage(byte[] ab, int st, int lent){
			return new Image{ isMultable = false, image = Texture2D.FromStream (TCanvas.instance.GraphicsDevice, new MemoryStream (ab, st, lent)) };
		}

		public static Image createRGBImage(int[] argb, int width, int height, bool alpha){
			// Every entry of argb is converted and written, so its length sets the amount of data
			// passed to the texture.
			Image rimg = new Image{ isMultable = false, image = new Texture2D (TCanvas.instance.GraphicsDevice, width, height) };
			int[] abgr = new int[argb.Length];
			for (int i = 0; i < argb.Length; i++) {
				abgr [i] = SwapRedBlue (argb [i]);
			}
			rimg.image.SetData (abgr);
			return rimg;
		}

		public virtual void getRGB(int[] argbs, int offset, int stride, int x, int y, int w, int h){
			// Out-of-range arguments return without touching argbs. stride is the row length in
			// argbs, and the whole texture is read on each call. The texture holds ABGR ints, so
			// red and blue are swapped back into ARGB.
			if (offset < 0 || stride < 0 || stride > this.Texture.Width || x < 0 || y < 0 || (x + w) > this.Texture.Width || (y + h) > this.Texture.Height) {
				return;
			}
			int[] data = new int[this.Texture.Width * this.Texture.Height];
			this.Texture.GetData (data);
			for (int n = x; n < (x + w); n++) {
				for (int m = y; m < (y + h); m++) {
					argbs [offset + (n - x) + ((m - y) * stride)] = SwapRedBlue (data [n + (m * this.Texture.Width)]);
				}
			}
		}

		/// <summary>
		/// Turns an ARGB int into the ABGR int a Color texture holds, and back: red and blue trade
		/// places.
		/// </summary>
		internal static int SwapRedBlue(int c){
			return (c & unchecked((int)0xFF00FF00)) | ((c >> 16) & 0xFF) | ((c & 0xFF) << 16);
		}

		public virtual mGraphics Graphics {
			get { return this.graphics; }
		}

		public virtual Texture2D Texture {
			get { return (this.isMultable ? this.rTarget : this.image); }
		}

		public virtual int Width {
			get { return this.Texture.Width; }
		}

		public virtual int Height {
			get { return this.Texture.Height; }
		}
	}
}
