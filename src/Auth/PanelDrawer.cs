using Game3;
using Library;

namespace Auth
{
	/// <summary>
	/// A scrolling list or grid inside a window of the screen. The window is set every frame by
	/// SetWindow(count, rowHeight, x, y, width, height, vertical, perLine); ApplyClip(g) then clips to it and
	/// shifts the drawing by the scroll offsets (ScrollOffsetX across, ScrollOffset down), so
	/// rows are drawn at their unscrolled positions. Keys move it with ScrollTo(position), the pointer with
	/// TrackPointer(), and UpdateScroll() eases the offset toward its target once per frame.
	/// </summary>
	public class PanelDrawer
	{
		/// <summary>
		/// Shared instance read by WeatherEffect.
		/// </summary>
		public static PanelDrawer Shared;

		/// <summary>
		/// Horizontal scroll offset in pixels.
		/// </summary>
		public int ScrollOffsetX;

		/// <summary>
		/// Vertical scroll offset in pixels.
		/// </summary>
		public int ScrollOffset;

		/// <summary>
		/// Width and height of the window.
		/// </summary>
		public int Width;

		public int Height;

		/// <summary>
		/// Row height, and for horizontal lists and grids the cell width too.
		/// </summary>
		public int RowHeight;

		private int x;

		private int y;

		/// <summary>
		/// Rows of a vertical list (for a grid the number of rows, not of cells), or cells of a
		/// horizontal one.
		/// </summary>
		private int count;

		private int perLine = 1;

		private bool vertical = true;

		/// <summary>
		/// The offset UpdateScroll() moves toward, and the largest offset the content allows.
		/// </summary>
		private int target;

		private int limit;

		/// <summary>
		/// The press being followed by TrackPointer(), and the offset when it began.
		/// </summary>
		private bool tracking;

		private int pressX;

		private int pressY;

		private int pressOffset;

		/// <summary>
		/// Sets the window and the content size. It keeps the offsets, so it can run every frame,
		/// even several times with different counts; UpdateScroll() pulls the offset back inside the last
		/// content size set.
		/// </summary>
		public void SetWindow(int count, int rowHeight, int x, int y, int width, int height, bool vertical, int perLine)
		{
			this.count = count;
			this.RowHeight = rowHeight;
			this.x = x;
			this.y = y;
			this.Width = width;
			this.Height = height;
			this.vertical = vertical;
			this.perLine = perLine;
			this.limit = count * rowHeight - (vertical ? height : width);
			if (this.limit < 0)
			{
				this.limit = 0;
			}
		}

		/// <summary>
		/// Scrolls back to the start and forgets any press.
		/// </summary>
		public void Reset()
		{
			this.ScrollOffsetX = 0;
			this.ScrollOffset = 0;
			this.target = 0;
			this.tracking = false;
		}

		/// <summary>
		/// Brings the row at pixel offset position into view, as near the middle of the window as
		/// the content allows. UpdateScroll() then scrolls there.
		/// </summary>
		public void ScrollTo(int position)
		{
			int size = this.vertical ? this.Height : this.Width;
			this.target = this.Clamp(position - size / 2 + this.RowHeight / 2);
		}

		/// <summary>
		/// Clips to the window set by the last SetWindow(count, ...) and shifts by the offsets.
		/// </summary>
		public void ApplyClip(mGraphics g)
		{
			this.ApplyClip(g, this.x, this.y, this.Width, this.Height);
		}

		/// <summary>
		/// Clips to the given screen rectangle and shifts by the offsets. Callers undo both with
		/// GameScr.ApplyCameraClip when the list is drawn.
		/// </summary>
		public void ApplyClip(mGraphics g, int x, int y, int width, int height)
		{
			g.translate(-g.TranslateX, -g.TranslateY);
			g.setClip(x, y, width, height);
			g.translate(-this.ScrollOffsetX, -this.ScrollOffset);
		}

		/// <summary>
		/// Follows a press that began inside the window. Dragging scrolls the content with the
		/// pointer. While a press that has not moved is held, IsEnabled is set with the index
		/// under the pointer; when it is released, IsVisible is set with that index. The index
		/// counts rows from the top of the content (for a grid row * perLine + column) and may lie
		/// past the last entry; callers check it. Anything else gives an empty Selection.
		/// </summary>
		public Selection TrackPointer()
		{
			Selection result = new Selection();
			if (!this.Contains(CCanvas.PressX, CCanvas.PressY))
			{
				this.tracking = false;
				return result;
			}
			if (!this.tracking || this.pressX != CCanvas.PressX || this.pressY != CCanvas.PressY)
			{
				this.tracking = true;
				this.pressX = CCanvas.PressX;
				this.pressY = CCanvas.PressY;
				this.pressOffset = this.vertical ? this.ScrollOffset : this.ScrollOffsetX;
			}
			if (CCanvas.IsPointerDown)
			{
				if (!CCanvas.IsPointerClick)
				{
					int moved = this.vertical ? CCanvas.PointerY - this.pressY : CCanvas.PointerX - this.pressX;
					this.target = this.Clamp(this.pressOffset - moved);
					this.SetOffset(this.target);
				}
				else if (this.Contains(CCanvas.PointerX, CCanvas.PointerY))
				{
					result.SelectedIndex = this.IndexAt(CCanvas.PointerX, CCanvas.PointerY);
					result.IsEnabled = true;
				}
			}
			else if (CCanvas.isPointerJustRelease)
			{
				if (CCanvas.IsPointerClick && this.Contains(CCanvas.PointerX, CCanvas.PointerY))
				{
					result.SelectedIndex = this.IndexAt(CCanvas.PointerX, CCanvas.PointerY);
					result.IsVisible = true;
				}
				this.tracking = false;
			}
			return result;
		}

		/// <summary>
		/// Once per frame: closes half the distance to the target, and snaps when within 2 px.
		/// </summary>
		public void UpdateScroll()
		{
			this.target = this.Clamp(this.target);
			int current = this.vertical ? this.ScrollOffset : this.ScrollOffsetX;
			if (current == this.target)
			{
				return;
			}
			int next = current + (this.target - current) / 2;
			if (next - this.target <= 2 && this.target - next <= 2)
			{
				next = this.target;
			}
			this.SetOffset(next);
		}

		private void SetOffset(int offset)
		{
			if (this.vertical)
			{
				this.ScrollOffset = offset;
			}
			else
			{
				this.ScrollOffsetX = offset;
			}
		}

		private int Clamp(int offset)
		{
			if (offset > this.limit)
			{
				offset = this.limit;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			return offset;
		}

		private bool Contains(int px, int py)
		{
			return px >= this.x && px < this.x + this.Width && py >= this.y && py < this.y + this.Height;
		}

		private int IndexAt(int px, int py)
		{
			if (!this.vertical)
			{
				return (px - this.x + this.ScrollOffsetX) / this.RowHeight;
			}
			int row = (py - this.y + this.ScrollOffset) / this.RowHeight;
			if (this.perLine <= 1)
			{
				return row;
			}
			int column = (px - this.x) / this.RowHeight;
			if (column >= this.perLine)
			{
				column = this.perLine - 1;
			}
			return row * this.perLine + column;
		}
	}
}
