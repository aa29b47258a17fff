/*
 * Keeps one shared list of chat log entries with a wrapping selection cursor, plus a
 * duplicate-free list of labels. GetInstance builds the instance lazily and seeds four fixed
 * entries. Reset drops the instance so the next call rebuilds those entries. SetEntryValue finds
 * an entry by name or appends one through AddEntry.
 */
using System;
using Library;
using Game3;

namespace model
{
public sealed class MenuController
{
  /// <summary>
  /// Wraps past the end: with four items, index 3 becomes 0. On an empty list size()-1 is -1, so
  /// the index also resets to 0.
  /// </summary>
  public void MoveNext()
  {
    this.SelectedIndex++;
    if (this.SelectedIndex > this.MenuItems.size() - 1)
    {
      this.SelectedIndex = 0;
    }
  }

  /// <summary>
  /// Wraps below zero: with four items, index 0 becomes 3.
  /// </summary>
  public void MovePrevious()
  {
    this.SelectedIndex--;
    if (this.SelectedIndex < 0)
    {
      this.SelectedIndex = this.MenuItems.size() - 1;
    }
  }

  /// <summary>
  /// No range check here; GetSelected needs the index to lie within MenuItems.
  /// </summary>
  public void SelectIndex(int index)
  {
    this.SelectedIndex = index;
  }

  public void SelectEntry(ChatLog entry)
  {
    this.SelectedIndex = this.MenuItems.indexOf(entry);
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
    ChatLog entry = this.FindEntry(CString.gE[0]);
    entry.AddWrappedText("c8" + CString.gE[1]);
    entry.AddWrappedText("c8" + CString.gE[2]);
    entry.AddWrappedText("c8" + CString.gE[3]);
    this.FindEntry(CString.gD[0]).AddWrappedText("c8" + CString.gD[1]);
    this.FindEntry(CString.gF[0]).AddWrappedText("c8" + CString.gF[1]);
    this.FindEntry(CString.gC[0]).AddWrappedText("c8" + CString.gC[1]);
  }

  /// <summary>
  /// Returns the first entry whose Name equals the argument, or null when none does.
  /// </summary>
  public ChatLog FindEntry(string name)
  {
    for (int i = 0; i < this.MenuItems.size(); i++)
    {
      ChatLog entry;
      if ((entry = this.MenuItems.elementAt(i)).Name.Equals(name))
      {
        return entry;
      }
    }
    return null;
  }

  /// <summary>
  /// Creates the entry on first use, so a message for an unknown name is never dropped.
  /// </summary>
  public void SetEntryValue(string name, string sender, string text)
  {
    ChatLog entry;
    if ((entry = this.FindEntry(name)) == null)
    {
      entry = this.AddEntry(name);
    }
    entry.AddMessage(sender, text);
  }

  public ChatLog GetSelected()
  {
    return this.MenuItems.elementAt(this.SelectedIndex);
  }

  /// <summary>
  /// New entries go at the end, so existing selection indices keep pointing at the same entries.
  /// The extra line is added only when there are no pointer events.
  /// </summary>
  public ChatLog AddEntry(string name)
  {
	ChatLog entry = new ChatLog(name, 2);
    if (!CCanvas.HasPointerEvents)
    {
      entry.AddWrappedText("c2" + CString.gB);
    }
    this.MenuItems.addElement(entry);
    return entry;
  }

  /// <summary>
  /// Keeps Labels free of duplicates, which lets RemoveLabel stop at the first match.
  /// </summary>
  public void AddLabel(string label)
  {
    for (int i = 0; i < this.Labels.size(); i++)
    {
      if (this.Labels.elementAt(i).Equals(label))
      {
        return;
      }
    }
    this.Labels.addElement(label);
  }

  public bool HasLabel(string label)
  {
    for (int i = 0; i < this.Labels.size(); i++)
    {
      if (this.Labels.elementAt(i).Equals(label))
      {
        return true;
      }
    }
    return false;
  }

  public void RemoveLabel(string label)
  {
    for (int i = 0; i < this.Labels.size(); i++)
    {
      if (this.Labels.elementAt(i).Equals(label))
      {
        this.Labels.removeElementAt(i);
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
