using System;
using Library;
using Game3;

namespace model
{
public sealed class MenuController
{
  public void MoveNext()
  {
    this.SelectedIndex++;
    if (this.SelectedIndex > this.MenuItems.size() - 1)
    {
      this.SelectedIndex = 0;
    }
  }

  public void MovePrevious()
  {
    this.SelectedIndex--;
    if (this.SelectedIndex < 0)
    {
      this.SelectedIndex = this.MenuItems.size() - 1;
    }
  }

  public void SelectIndex(int var1)
  {
    this.SelectedIndex = var1;
  }

  public void SelectEntry(ChatLog var1)
  {
    this.SelectedIndex = this.MenuItems.indexOf(var1);
  }

  public void SelectLast()
  {
    this.SelectedIndex = this.MenuItems.size() - 1;
  }

  public static MenuController GetInstance()
  {
    if (MenuController.instance != null)
    {
      return MenuController.instance;
    }
    return MenuController.instance = new MenuController();
  }

  public MenuController()
  {
    this.MenuItems.addElement(new ChatLog(CString.gC[0], 0));
    this.MenuItems.addElement(new ChatLog(CString.gD[0], 1));
    this.MenuItems.addElement(new ChatLog(CString.gE[0], 3));
    this.MenuItems.addElement(new ChatLog(CString.gF[0], 4));
    ChatLog var1 = this.FindEntry(CString.gE[0]);
    var1.AddWrappedText("c8" + CString.gE[1]);
    var1.AddWrappedText("c8" + CString.gE[2]);
    var1.AddWrappedText("c8" + CString.gE[3]);
    this.FindEntry(CString.gD[0]).AddWrappedText("c8" + CString.gD[1]);
    this.FindEntry(CString.gF[0]).AddWrappedText("c8" + CString.gF[1]);
    this.FindEntry(CString.gC[0]).AddWrappedText("c8" + CString.gC[1]);
  }

  public ChatLog FindEntry(string var1)
  {
    for (int var2 = 0; var2 < this.MenuItems.size(); var2++)
    {
      ChatLog var3;
      if ((var3 = this.MenuItems.elementAt(var2)).Name.Equals(var1))
      {
        return var3;
      }
    }
    return null;
  }

  public void SetEntryValue(string var1, string var2, string var3)
  {
    ChatLog var4;
    if ((var4 = this.FindEntry(var1)) == null)
    {
      var4 = this.AddEntry(var1);
    }
    var4.AddMessage(var2, var3);
  }

  public ChatLog GetSelected()
  {
    return this.MenuItems.elementAt(this.SelectedIndex);
  }

  public ChatLog AddEntry(string var1)
  {
	ChatLog var2 = new ChatLog(var1, 2);
    if (!CCanvas.HasPointerEvents)
    {
      var2.AddWrappedText("c2" + CString.gB);
    }
    this.MenuItems.addElement(var2);
    return var2;
  }

  public void AddLabel(string var1)
  {
    for (int var2 = 0; var2 < this.Labels.size(); var2++)
    {
      if (this.Labels.elementAt(var2).Equals(var1))
      {
        return;
      }
    }
    this.Labels.addElement(var1);
  }

  public bool HasLabel(string var1)
  {
    for (int var2 = 0; var2 < this.Labels.size(); var2++)
    {
      if (this.Labels.elementAt(var2).Equals(var1))
      {
        return true;
      }
    }
    return false;
  }

  public void RemoveLabel(string var1)
  {
    for (int var2 = 0; var2 < this.Labels.size(); var2++)
    {
      if (this.Labels.elementAt(var2).Equals(var1))
      {
        this.Labels.removeElementAt(var2);
        return;
      }
    }
  }

  public static void Reset()
  {
    MenuController.instance = null;
  }

  public ElementVector<ChatLog> MenuItems = new ElementVector<ChatLog>();

  public ElementVector<string> Labels = new ElementVector<string>();

  public int SelectedIndex;

  public static bool IsWorldChatOff;

  public static bool IsPrivateChatOff;

  public static bool IsWideLayout;

  public static bool IsNarrowLayout;

  private static MenuController instance;
}

}
