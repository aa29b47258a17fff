using Auth;
using Library;
using Game3;

namespace model
{
public sealed class TextDialog : Dialog
{
  public TextDialog()
  {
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

  public void SetContent(string var1, Command var2, Command var3, Command var4)
  {
    this.lines = mFont.Tahoma8BBold.WrapToArray(var1, CCanvas.ScreenWidth - ((this.margin << 1) + 40));
    this.LeftCommand = var2;
    this.CenterCommand = var3;
    this.RightCommand = var4;
    if (var3 != null)
    {
      this.CenterCommand.X = CCanvas.ScreenWidth / 2 - 35;
      this.CenterCommand.Y = CCanvas.ScreenHeight - 26;
      if (var2 != null)
      {
        this.LeftCommand.X = CCanvas.ScreenWidth / 2 - 115;
        this.LeftCommand.Y = CCanvas.ScreenHeight - 26;
      }
      if (var4 != null)
      {
        this.RightCommand.X = CCanvas.ScreenWidth / 2 + 45;
        this.RightCommand.Y = CCanvas.ScreenHeight - 26;
      }
    }
    else
    {
      if (var2 != null)
      {
        this.LeftCommand.X = CCanvas.ScreenWidth / 2 - 80;
        this.LeftCommand.Y = CCanvas.ScreenHeight - 26;
      }
      if (var4 != null)
      {
        this.RightCommand.X = CCanvas.ScreenWidth / 2 + 10;
        this.RightCommand.Y = CCanvas.ScreenHeight - 26;
      }
    }
    this.ShowLoadingIcon = false;
    this.height = 80;
    if (this.lines.Length >= 5)
    {
      this.height = this.lines.Length * mFont.Tahoma8BBold.Height + 20;
    }
  }

  public override void Paint(mGraphics var1)
  {
    int var2 = CCanvas.ScreenHeight - this.height - 38;
    Auth.UiPainter.DrawFrame(this.margin, var2, CCanvas.ScreenWidth - (this.margin << 1), this.height, var1);
    var2 += (this.height - this.lines.Length * mFont.Tahoma8BBold.Height) / 2 - 2;
    if (this.ShowLoadingIcon)
    {
      var2 += 8;
      CCanvas.DrawLoadingIcon(CCanvas.HalfWidth, var2 - 12, var1, false);
    }
    int var3 = 0;
    while (var3 < this.lines.Length)
    {
      mFont.Tahoma8BBold.drawString(var1, this.lines[var3], CCanvas.HalfWidth, var2, 2);
      var3++;
      var2 += mFont.Tahoma8BBold.Height;
    }
    base.Paint(var1);
  }

  public override void Update()
  {
    if (this.CloseCountdown > 0)
    {
      this.CloseCountdown--;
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
