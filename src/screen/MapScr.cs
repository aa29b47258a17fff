using System;
using Game3;
using Library;
using model;
using Maps;
using Auth;

namespace screen
{
	/// <summary>
	/// The map screen, opened from the mini-map and the map menu entry. It lists the map names the
	/// server sent (TileMap.mapNames) with the current map marked; Go walks there along the route
	/// of TileMap.findWay (TileMap.moveMap, which shows the game screen again when the walk ends).
	/// Back returns to the game.
	/// </summary>
	public class MapScr : CScreen, IActionListener
	{
		private static MapScr instance;

		private int selected;
		private int scroll;
		private int x;
		private int y;
		private int w;
		private int h;
		private int rowHeight = 18;
		private int visibleRows;
		private int lastPointerY;
		private bool dragging;

		public static MapScr b()
		{
			if (instance == null)
			{
				instance = new MapScr();
			}
			return instance;
		}

		private int Count
		{
			get
			{
				return TileMap.mapNames != null ? TileMap.mapNames.Length : 0;
			}
		}

		public override void show()
		{
			base.show();
			w = 220;
			if (CCanvas.ScreenWidth < 240)
			{
				w = CCanvas.ScreenWidth - 10;
			}
			x = CCanvas.HalfWidth - w / 2;
			y = 5;
			h = CCanvas.ScreenHeight - CmdHeight - 15;
			visibleRows = (h - 40) / rowHeight;
			selected = TileMap.mapID;
			if (selected < 0 || selected >= Count)
			{
				selected = 0;
			}
			ScrollToSelected();
			left = null;
			center = new Command(CString.du, this, 1000, null);
			right = new Command(CString.cO, this, 1001, null);
			AccountData.PlaceCommands(left, center, right);
		}

		private void ScrollToSelected()
		{
			if (selected < scroll)
			{
				scroll = selected;
			}
			if (selected >= scroll + visibleRows)
			{
				scroll = selected - visibleRows + 1;
			}
			ClampScroll();
		}

		private void ClampScroll()
		{
			if (scroll > Count - visibleRows)
			{
				scroll = Count - visibleRows;
			}
			if (scroll < 0)
			{
				scroll = 0;
			}
		}

		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			UiPainter.DrawFrame(x, y, w, h, g);
			string current = TileMap.mapID >= 0 && TileMap.mapID < Count ? TileMap.mapNames[TileMap.mapID] : "";
			mFont.Tahoma8BBold.drawString(g, current, CCanvas.HalfWidth, y + 8, 2);
			int top = y + 30;
			for (int i = scroll; i < Count && i < scroll + visibleRows; i++)
			{
				int rowY = top + (i - scroll) * rowHeight;
				if (i == selected)
				{
					UiPainter.FillHighlight(x + 8, rowY, w - 16, rowHeight - 2, g);
				}
				if (i == TileMap.mapID)
				{
					mFont.Tahoma7BYellow.drawString(g, TileMap.mapNames[i], x + 14, rowY + 2, 0);
				}
				else
				{
					mFont.Tahoma7BWhite.drawString(g, TileMap.mapNames[i], x + 14, rowY + 2, 0);
				}
			}
			base.paint(g);
		}

		/// <summary>
		/// Up and down move the choice. On touch a drag scrolls the list; a tap picks a row, and a
		/// tap on the picked row goes there.
		/// </summary>
		public override void input()
		{
			if (CCanvas.ActiveDialog != null || Count == 0)
			{
				base.input();
				return;
			}
			if (CCanvas.keyHold[2] && selected > 0)
			{
				selected--;
				ScrollToSelected();
			}
			if (CCanvas.keyHold[8] && selected < Count - 1)
			{
				selected++;
				ScrollToSelected();
			}
			int top = y + 30;
			if (CCanvas.IsPointerDown && CCanvas.IsPointerInRectStrict(x, top, w, visibleRows * rowHeight))
			{
				if (dragging)
				{
					int rows = (lastPointerY - CCanvas.PointerY) / rowHeight;
					if (rows != 0)
					{
						scroll += rows;
						ClampScroll();
						lastPointerY -= rows * rowHeight;
					}
				}
				else
				{
					dragging = true;
					lastPointerY = CCanvas.PointerY;
				}
			}
			else
			{
				dragging = false;
			}
			if (CCanvas.isPointerJustRelease && CCanvas.IsPointerClick && CCanvas.IsPointerInRectStrict(x, top, w, visibleRows * rowHeight))
			{
				int row = scroll + (CCanvas.PointerY - top) / rowHeight;
				if (row >= 0 && row < Count)
				{
					if (row == selected)
					{
						perform(1000, null);
					}
					selected = row;
				}
				CCanvas.isPointerJustRelease = false;
			}
			base.input();
			CCanvas.ClearKeyHold();
		}

		public void perform(int idAction, object p)
		{
			switch (idAction)
			{
			case 1000:
				if (Count == 0)
				{
					return;
				}
				if (selected == TileMap.mapID)
				{
					GameScr.gI().show();
					return;
				}
				TileMap.moveMap(selected);
				break;
			case 1001:
				GameScr.gI().show();
				break;
			}
		}
	}
}
