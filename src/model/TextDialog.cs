/*
 * A modal text box that wraps its text to the screen and places up to three command buttons along
 * the bottom. SetContent wraps the text, positions the buttons and sizes the frame. Paint draws
 * the frame and centres the lines in it. Update counts CloseCountdown down.
 */
using Auth;
using Library;
using Game3;

namespace model
{
public sealed class TextDialog : Dialog
{
  public TextDialog()
  {
    // Screens 176 pixels wide or less use a 10-pixel margin instead of 30.
    if (CCanvas.ScreenWidth <= 176)
    {
      this.margin = 10;
    }
  }

  public void ShowDialog()
  {
    this.SetContent(CString.t, (Command) null, (Command) null, (Command) null);
    CCanvas.ActiveDialog = this;
  }

  public void SetContent(string text, Command left, Command center, Command right)
  {
    // The wrap width is the screen width minus both margins and 40 more: at 240 wide with margin
    // 30, 240 - 100 = 140.
    this.lines = mFont.Tahoma8BBold.WrapToArray(text, CCanvas.ScreenWidth - ((this.margin << 1) + 40));
    this.LeftCommand = left;
    this.CenterCommand = center;
    this.RightCommand = right;
    if (center != null)
    {
      this.CenterCommand.X = CCanvas.ScreenWidth / 2 - 35;
      this.CenterCommand.Y = CCanvas.ScreenHeight - 26;
      if (left != null)
      {
        this.LeftCommand.X = CCanvas.ScreenWidth / 2 - 115;
        this.LeftCommand.Y = CCanvas.ScreenHeight - 26;
      }
      if (right != null)
      {
        this.RightCommand.X = CCanvas.ScreenWidth / 2 + 45;
        this.RightCommand.Y = CCanvas.ScreenHeight - 26;
      }
    }
    else
    {
      if (left != null)
      {
        this.LeftCommand.X = CCanvas.ScreenWidth / 2 - 80;
        this.LeftCommand.Y = CCanvas.ScreenHeight - 26;
      }
      if (right != null)
      {
        this.RightCommand.X = CCanvas.ScreenWidth / 2 + 10;
        this.RightCommand.Y = CCanvas.ScreenHeight - 26;
      }
    }
    // This clears the loading icon, so callers that want it must set ShowLoadingIcon after this
    // call.
    this.ShowLoadingIcon = false;
    this.height = 80;
    if (this.lines.Length >= 5)
    {
      this.height = this.lines.Length * mFont.Tahoma8BBold.Height + 20;
    }
  }

  public override void Paint(mGraphics g)
  {
    int y = CCanvas.ScreenHeight - this.height - 38;
    Auth.UiPainter.DrawFrame(this.margin, y, CCanvas.ScreenWidth - (this.margin << 1), this.height, g);
    // Centres the text block: with height 80 and three lines of height 12, (80 - 36) / 2 - 2 = 20.
    y += (this.height - this.lines.Length * mFont.Tahoma8BBold.Height) / 2 - 2;
    if (this.ShowLoadingIcon)
    {
      y += 8;
      CCanvas.DrawLoadingIcon(CCanvas.HalfWidth, y - 12, g, false);
    }
    int i = 0;
    while (i < this.lines.Length)
    {
      mFont.Tahoma8BBold.drawString(g, this.lines[i], CCanvas.HalfWidth, y, 2);
      i++;
      y += mFont.Tahoma8BBold.Height;
    }
    base.Paint(g);
  }

  public override void Update()
  {
    if (this.CloseCountdown > 0)
    {
      this.CloseCountdown--;
      // The reset fires when the count reaches 1, so a start value of 3 triggers it on the second
      // Update, while a start value of 1 only drops to 0.
      if (this.CloseCountdown == 1)
      {
        CCanvas.ResetDialogInput();
        this.CloseCountdown = 0;
      }
    }
    base.Update();
  }

  private string[] lines;
    public bool ShowLoadingIcon;
    public int CloseCountdown;
  private int height;
  private int margin = 30;
}

}
