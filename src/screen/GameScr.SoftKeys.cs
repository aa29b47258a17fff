/*
 * Picks the soft-key commands for the game screen's shop, upgrade, combine, trade, storage and
 * pickup dialogs, sizes the shared popup box, and draws skill detail text. BuildSoftKeys reads
 * select, TabIndex and FocusDepth along with a chain of screen flags, and writes the shared left,
 * center and sometimes right fields. On high-resolution screens it calls SelectItem or
 * SelectTabItem to preview the entry instead of building a center key. SetPopupBounds is static
 * and writes PopupX, PopupY, PopupWidth and PopupHeight from the screen size. DrawSkillDetail and
 * DrawSkillProperties both advance the shared CenterOffset and LineCount, so whichever runs second
 * draws below the first.
 */
using Auth;
using Game3;
using Library;
using model;
using System;
using System.Runtime.CompilerServices;

namespace screen
{
    public sealed partial class GameScr : CScreen, IActionListener, IChatListener
    {
        /// <summary>
        /// Builds the left and center soft keys for the selected entry. The first matching state
        /// wins, in this order: network busy, first fetch, the shop flags, then the upgrade,
        /// combine, trade, storage and pickup screens. The right key is changed only on the craft
        /// screen.
        /// </summary>
        public void BuildSoftKeys()
        {
            // Both keys are cleared on every call, so a branch that assigns nothing leaves no
            // stale command behind.
            left = null;
            // right is not reset here, so it keeps whatever value it already had unless the
            // IsStallFormOpen branch further down assigns it.
            center = null;
            // A negative select means nothing is highlighted. Returning here also keeps the later
            // bagItems[select] reads from using a negative index.
            if (select < 0)
            {
                return;
            }
            // While a network request is pending, the Choose key is given only in focus area 1.
            if (IsNetworkBusy)
            {
                if (FocusDepth == 1)
                {
                    // Any focus area other than 1 leaves both keys null while the request is
                    // pending, so the dialog has no soft-key action until IsNetworkBusy clears.
                    left = new Command(CString.ChooseText, 1510);
                }
                return;
            }
            // This test comes after the busy check, so a pending request hides these keys even
            // when a first fetch is also under way.
            if (IsFetchingFirst)
            {
                if (FocusDepth == 1)
                {
                    left = new Command(CString.ChooseText, 1506);
                    // The center key is bound to action 1507 but has an empty label.
                    center = new Command(string.Empty, 1507);
                }
                // This return covers every focus area, so none of the shop or dialog branches
                // below is reached while IsFetchingFirst is set.
                return;
            }
            // The shop flags are tested in a fixed order, so if several are set only the first one
            // builds keys.
            if (cX_Renamed_Field)
            {
                // With cX_Renamed_Field set, keys are built only on tab 0 and only when
                // GetItemByTab(35) finds an item. Every other case returns with both keys null.
                if (TabIndex == 0)
                {
                    if (GetItemByTab(35) != null)
                    {
                        // left and center reuse preset command fields here rather than new Command
                        // objects, so the same instances are handed out on every rebuild.
                        left = fN;
                        // Low-resolution screens get a center key. High-resolution screens preview
                        // the item directly instead and leave center null.
                        if (!CCanvas.IsHighResolution)
                        {
                            center = fO;
                            return;
                        }
                        // SelectTabItem is given only the tab id, unlike SelectItem further down,
                        // which is also handed the item that was already fetched.
                        SelectTabItem(35);
                        return;
                    }
                }
                // This return also ends tab 0 with no item and any other tab, so later flags are
                // not consulted while cX_Renamed_Field is set.
                return;
            }
            // Each of the four tabs pairs one tab id with one preset command pair: tab 0 uses 14,
            // tab 1 uses 15, tab 2 uses 32 and tab 3 uses 34.
            if (cW_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(14) != null)
                    {
                        left = fL;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = fM;
                            return;
                        }
                        SelectTabItem(14);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    if (GetItemByTab(15) != null)
                    {
                        left = LeftCommand2;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = RightCommand;
                            return;
                        }
                        SelectTabItem(15);
                        return;
                    }
                }
                else if (TabIndex == 2)
                {
                    if (GetItemByTab(32) != null)
                    {
                        left = ffR;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = useItemCommand;
                            return;
                        }
                        SelectTabItem(32);
                        return;
                    }
                }
                else if (TabIndex == 3 && GetItemByTab(34) != null)
                {
                    // Tab 3 folds the item check into its else-if condition, so a tab-3 miss
                    // reaches the same closing return as a tab number above 3.
                    left = ffJ;
                    if (!CCanvas.IsHighResolution)
                    {
                        center = ffK;
                        return;
                    }
                    SelectTabItem(34);
                    return;
                }
                return;
            }
            // From this flag on, the branches form one else-if chain with no closing return. A
            // tab-1 hit calls SetBagItemCommand, and control then falls through to the
            // blocking-dialog step at the end of the method.
            if (cY_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(20) != null)
                    {
                        left = buyItemCommand;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = buyHpCommand;
                            return;
                        }
                        // Tab id 20 is passed to SelectTabItem to match the GetItemByTab(20)
                        // lookup above, so the preview shows the entry the keys were built for.
                        SelectTabItem(20);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    // This read relies on select being a valid bag index; the guard at the top
                    // only rules out negative values. The key setup itself is left to
                    // SetBagItemCommand.
                    SetBagItemCommand();
                }
            }
            else if (cZ_Renamed_Field)
            {
                // Same shape as the branch above, with tab id 21 and the MenuCommand and fW pair.
                // Only the first set flag in the chain builds keys.
                if (TabIndex == 0)
                {
                    if (GetItemByTab(21) != null)
                    {
                        left = MenuCommand;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = fW;
                            return;
                        }
                        SelectTabItem(21);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (da_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(22) != null)
                    {
                        // The remaining preset-field branches (da, db, dc, dd) differ only in tab
                        // id and in which two preset commands become left and center.
                        left = ConfirmCommand2;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = fY;
                            return;
                        }
                        SelectTabItem(22);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (db_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(23) != null)
                    {
                        left = CancelCommand;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = SelectCommand;
                            return;
                        }
                        SelectTabItem(23);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (dc_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(24) != null)
                    {
                        left = gb;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = gc;
                            return;
                        }
                        SelectTabItem(24);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (dd_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    if (GetItemByTab(25) != null)
                    {
                        left = gd;
                        if (!CCanvas.IsHighResolution)
                        {
                            center = ge;
                            return;
                        }
                        SelectTabItem(25);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (de_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    // From this branch on, the buy key is built as a new Command with action 11092
                    // and the item attached, so every one of these shops shares one buy action and
                    // differs only in the item passed in.
                    var item = GetItemByTab(26);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (!CCanvas.IsHighResolution)
                        {
                            // The view command keeps its action on keypad devices but shows a
                            // label only when pointer events exist.
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11088, item);
                            return;
                        }
                        // SelectItem receives both the tab id and the item already fetched, so the
                        // lookup does not have to be repeated for the preview.
                        SelectItem(26, item);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (df_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(27);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (!CCanvas.IsHighResolution)
                        {
                            // Unlike the branch above, this view command is built with only a
                            // label and an action id, without the item argument.
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11089);
                            return;
                        }
                        SelectItem(27, item);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (dg_Renamed_Field)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(28);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (!CCanvas.IsHighResolution)
                        {
                            // The view action id here (11090) is the only thing besides the tab id
                            // 28 and the flag that separates this branch from the two above it.
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11090);
                            return;
                        }
                        SelectItem(28, item);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasPetData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(29);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (!CCanvas.IsHighResolution)
                        {
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11091);
                            return;
                        }
                        SelectItem(29, item);
                        return;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasMountData)
            {
                if (TabIndex == 0)
                {
                    // From here on the resolution test is turned around: the high-resolution
                    // preview returns first and the low-resolution center key is built after it.
                    // Each resolution ends with the same keys as in the earlier branches.
                    var item = GetItemByTab(16);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(16, item);
                            return;
                        }
                        // Each of these branches carries its own view action id, so the same
                        // low-resolution key layout leads to a different action per shop.
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 110923);
                        return;
                    }
                    else
                    {
                        // With no item on the tab, the selection flag is cleared so an earlier
                        // preview is not kept.
                        ShowItemInfo = false;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    // When tab 1 points at an empty bag slot in these branches, nothing is
                    // assigned and both keys stay null from the reset at the top.
                    SetBagItemCommand();
                }
            }
            else if (HasTitleData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(17);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(17, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 110924);
                        return;
                    }
                    else
                    {
                        ShowItemInfo = false;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasFashionData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(18);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(18, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 110925);
                        return;
                    }
                    else
                    {
                        ShowItemInfo = false;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasEffectData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(19);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(19, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 110926);
                        return;
                    }
                    else
                    {
                        ShowItemInfo = false;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasSkillData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(2);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(2, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11093);
                        return;
                    }
                    else
                    {
                        ShowItemInfo = false;
                    }
                }
                else if (TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
                {
                    SetBagItemCommand();
                }
            }
            else if (HasQuestData)
            {
                // The quest, event, recipe and food branches differ from the ones just above in
                // two ways: tab 0 with no item leaves ShowItemInfo unchanged, and tab 1 with an
                // empty slot still gets CancelCommand2.
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(6);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(6, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11094);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        SetBagItemCommand();
                    }
                    else
                    {
                        // An empty bag slot still gets a left key, CancelCommand2, on these
                        // screens.
                        left = CancelCommand2;
                    }
                }
            }
            else if (HasEventData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(7);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(7, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11095);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        SetBagItemCommand();
                    }
                    else
                    {
                        left = CancelCommand2;
                    }
                }
            }
            else if (HasRecipeData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(8);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(8, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11096);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        SetBagItemCommand();
                    }
                    else
                    {
                        left = CancelCommand2;
                    }
                }
            }
            else if (HasFoodData)
            {
                if (TabIndex == 0)
                {
                    var item = GetItemByTab(9);
                    if (item != null)
                    {
                        left = new Command(CString.BuyText, 11092, item);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(9, item);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11097);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        SetBagItemCommand();
                    }
                    else
                    {
                        left = CancelCommand2;
                    }
                }
            }
            else if (IsAddingItems)
            {
                // Tab 0 here is split into two focus areas: area 1 shows UpgradeItem in slots 0
                // and 1, and area 2 lists candidates from GetItemByTab(10). Tab 1 lists the bag.
                if (TabIndex == 0)
                {
                    if (FocusDepth == 1)
                    {
                        if (UpgradeItem != null)
                        {
                            // Both slot 0 and slot 1 preview the same UpgradeItem; only slot 0
                            // gets the Choose key (11098).
                            if (select == 0)
                            {
                                left = new Command(CString.ChooseText, 11098);
                                if (CCanvas.IsHighResolution)
                                {
                                    // UseSecondSlot records which of the two target slots is being
                                    // previewed, and it has to be set before SelectItem is called.
                                    UseSecondSlot = false;
                                    SelectItem(3, UpgradeItem);
                                    return;
                                }
                                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11099);
                                return;
                            }
                            else if (select == 1 && !UpgradeItem.IsLocked)
                            {
                                if (CCanvas.IsHighResolution)
                                {
                                    UseSecondSlot = true;
                                    SelectItem(3, UpgradeItem);
                                    return;
                                }
                                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 110991);
                                return;
                            }
                        }
                        else
                        {
                            // With no UpgradeItem, focus area 1 builds no keys and falls through;
                            // the end step acts only on tab 1, so tab 0 ends here with both keys
                            // null.
                            ShowItemInfo = false;
                        }
                    }
                    else if (FocusDepth == 2)
                    {
                        var item = GetItemByTab(10);
                        // Items in the second list are never the second slot, so the flag is reset
                        // before any preview.
                        UseSecondSlot = false;
                        if (item != null)
                        {
                            left = new Command(CString.ChooseText, 11100);
                            if (CCanvas.IsHighResolution)
                            {
                                SelectItem(3, item);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11101);
                            return;
                        }
                        else
                        {
                            // Clearing left here means that, without an UpgradeItem, this path
                            // ends with no left key and falls through to the end step instead of
                            // returning.
                            left = null;
                            ShowItemInfo = false;
                            if (UpgradeItem != null)
                            {
                                // With a target chosen, Execute needs at least one non-null
                                // UpgradeMaterials entry. Without a target, no left key is offered.
                                for (int i = 0; i < UpgradeMaterials.Length; i++)
                                {
                                    // For example, with materials [null, X, null] the loop stops
                                    // at index 1 and Execute (110981) is set; with all three null,
                                    // left stays null.
                                    if (UpgradeMaterials[i] != null)
                                    {
                                        left = new Command(CString.ExecuteText, 110981);
                                        break;
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        // Tab 1 checks only that the bag slot is filled; any filled slot gets
                        // Choose with action 11102, and the end step may then add a preview.
                        left = new Command(CString.ChooseText, 11102);
                    }
                    else
                    {
                        left = null;
                    }
                }
            }
            else if (IsFilterOpen)
            {
                // This screen follows the upgrade layout: focus area 1 holds CraftIngredients
                // slots 0 and 1, focus area 2 holds the rest, and Execute needs every slot filled.
                if (TabIndex == 0)
                {
                    if (FocusDepth == 1)
                    {
                        if (select == 0)
                        {
                            if (CraftIngredients[0] != null)
                            {
                                left = new Command(CString.ChooseText, 14013);
                                if (CCanvas.IsHighResolution)
                                {
                                    // select is 0 in this branch, so CraftIngredients[select] is
                                    // the same slot that was null-checked just above.
                                    SelectItem(3, CraftIngredients[select]);
                                    return;
                                }
                                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 14016);
                                return;
                            }
                        }
                        else if (select == 1)
                        {
                            if (CraftIngredients[1] != null)
                            {
                                left = new Command(CString.ChooseText, 14013);
                                if (CCanvas.IsHighResolution)
                                {
                                    SelectItem(3, CraftIngredients[select]);
                                    return;
                                }
                                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 14016);
                                return;
                            }
                        }
                        else
                        {
                            // Any select other than 0 or 1 in focus area 1 clears the preview
                            // flag, while a null slot 0 or 1 leaves the flag as it was.
                            ShowItemInfo = false;
                        }
                    }
                    else if (FocusDepth == 2)
                    {
                        Item item = null;
                        int index;
                        // The second focus area lists CraftIngredients from slot 2 onward, because
                        // slots 0 and 1 belong to focus area 1. For example, select 0 maps to slot
                        // 2. Any index past the end leaves item null and falls through to the
                        // Execute branch.
                        if ((index = select + 2) <= CraftIngredients.Length - 1)
                        {
                            item = CraftIngredients[index];
                        }
                        if (item != null)
                        {
                            // A filled slot in focus area 2 is offered for removal (140151), not
                            // for choosing, unlike slots 0 and 1 in focus area 1.
                            left = new Command(CString.RemoveText, 140151);
                            if (CCanvas.IsHighResolution)
                            {
                                SelectItem(3, item);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 140161);
                            return;
                        }
                        else
                        {
                            // Execute is offered only when every CraftIngredients slot is filled.
                            // The first null slot clears it again.
                            left = new Command(CString.ExecuteText, 140131);
                            // For example, with four slots where only slot 3 is null, Execute is
                            // set first and then cleared at i = 3, so no left key remains.
                            for (int i = 0; i < CraftIngredients.Length; i++)
                            {
                                if (CraftIngredients[i] == null)
                                {
                                    left = null;
                                    break;
                                }
                            }
                            ShowItemInfo = false;
                            return;
                        }
                    }
                }
                else if (TabIndex == 1)
                {
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        // In tab 1 a filled bag slot gets Choose with action 14012 and an empty
                        // one gets no left key.
                        left = new Command(CString.ChooseText, 14012);
                    }
                    else
                    {
                        left = null;
                    }
                }
            }
            else if (IsStallFormOpen)
            {
                // Tab 0 assigns right on every call, so the right key follows the current focus
                // area after each rebuild while this form is open.
                if (TabIndex == 0)
                {
                    // Only this screen changes the right key. While the amount field has focus,
                    // the right key clears the text; otherwise it returns.
                    if (FocusDepth == 2)
                    {
                        // The text field's focus is set again on every rebuild, so moving
                        // FocusDepth away from 2 is what takes focus off it on the next call.
                        InputField.isFocus = true;
                        right = InputField.cmdClear;
                    }
                    else
                    {
                        InputField.isFocus = false;
                        right = ReturnCommand;
                    }
                    // An empty, non-numeric or out-of-range InputField text makes int.Parse throw.
                    // The catch leaves amount at 0, so no Craft key is offered.
                    int amount = 0;
                    try
                    {
                        // The parsed amount is used only for the Craft test below; it is not
                        // stored anywhere.
                        amount = int.Parse(InputField.Text);
                    }
                    catch (Exception)
                    {
                    }
                    // Crafting needs a chosen item, a positive amount and at least 5000 xu at the
                    // same time.
                    if (CraftItem != null && amount > 0 && player.Char.myChar().xu >= 5000)
                    {
                        // For example, a CraftItem, text "3" and 5000 xu give Craft (15002); text
                        // "0" or 4999 xu give no Craft key.
                        left = new Command(CString.CraftText, 15002);
                    }
                    // This runs after the Craft check, so with focus 1 on a chosen item the Choose
                    // command replaces Craft. Craft therefore shows only while focus is elsewhere.
                    if (FocusDepth == 1 && CraftItem != null)
                    {
                        left = new Command(CString.ChooseText, 1500);
                        if (CCanvas.IsHighResolution)
                        {
                            SelectItem(3, CraftItem);
                            return;
                        }
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 1501);
                        return;
                    }
                }
                else if (TabIndex == 1)
                {
                    // Tab 1 resets right to ReturnCommand, so the clear command set in tab 0 does
                    // not stay once the bag tab is shown.
                    right = ReturnCommand;
                    if (player.Char.myChar().bagItems[select] != null)
                    {
                        left = new Command(CString.ChooseText, 1503);
                    }
                    else
                    {
                        left = null;
                        // An empty bag slot here clears both the left key and the preview flag,
                        // and the end step then adds nothing because the slot is null.
                        ShowItemInfo = false;
                    }
                }
            }
            else
            {
                // This test sits inside the final else, so it is reached only when none of the
                // shop, upgrade, craft or stall flags above is set.
                if (IsFetchingSecond)
                {
                    // StallListings may be null or shorter than the list, so select is
                    // range-checked before indexing.
                    if (FocusDepth == 1 && StallListings != null && select >= 0 && select < StallListings.Length && StallListings[select] != null)
                    {
                        left = new Command(CString.ChooseText, 1504);
                        if (CCanvas.IsHighResolution)
                        {
                            // On high resolution the view action runs at once instead of being
                            // bound to a center key.
                            DispatchCommand(1505, null);
                            return;
                        }
                        // The view key on low resolution carries no item; action 1505 is the same
                        // id that is dispatched directly on high resolution.
                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 1505);
                    }
                    // This return is reached in every case, including when no listing is selected,
                    // so the end step never runs while IsFetchingSecond is set.
                    return;
                }
                // This screen keeps the chosen target in aI_Renamed_Field and a list in
                // aA_Renamed_Field, which focus area 2 reads at select.
                if (IsBagOpen)
                {
                    if (TabIndex == 0)
                    {
                        if (FocusDepth == 1)
                        {
                            // Choose appears only for an upgrade item above level 0. A level-0
                            // item gets CloseCommand instead.
                            if (aI_Renamed_Field != null && aI_Renamed_Field.level > 0)
                            {
                                left = new Command(CString.ChooseText, 11103);
                            }
                            else if (aI_Renamed_Field != null)
                            {
                                left = CloseCommand;
                            }
                            else
                            {
                                ShowItemInfo = false;
                            }
                            // The preview is requested even when aI_Renamed_Field is null; the
                            // selection flag was already cleared above.
                            if (CCanvas.IsHighResolution)
                            {
                                SelectItem(3, aI_Renamed_Field);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, aI_Renamed_Field);
                            return;
                        }
                        else
                        {
                            // Focus areas other than 1 and 2 assign nothing on tab 0 and fall
                            // through with both keys null.
                            Item item;
                            if (FocusDepth == 2)
                            {
                                // aA_Renamed_Field is read at select without a range check here,
                                // so select has to lie within its length.
                                item = aA_Renamed_Field[select];
                                if (item != null)
                                {
                                    if (CCanvas.IsHighResolution)
                                    {
                                        SelectItem(3, item);
                                    }
                                    else
                                    {
                                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, item);
                                    }
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                }
                                // Execute needs an upgrade item above level 0 even while a
                                // material is highlighted.
                                if (aI_Renamed_Field != null && aI_Renamed_Field.level > 0)
                                {
                                    // When the target is missing or at level 0, this path does not
                                    // return and falls through; the end step acts only on tab 1,
                                    // so nothing more is added.
                                    left = new Command(CString.ExecuteText, 11105);
                                    return;
                                }
                            }
                        }
                    }
                    else if (TabIndex == 1)
                    {
                        if (player.Char.myChar().bagItems[select] == null)
                        {
                            left = null;
                            ShowItemInfo = false;
                        }
                        else
                        {
                            // Choose with action 11106 is shared by this bag tab and the
                            // IsMenuOpen bag tab below.
                            left = new Command(CString.ChooseText, 11106);
                        }
                    }
                }
                else if (IsMenuOpen)
                {
                    // Every exception in this branch is swallowed, including an out-of-range
                    // select on aA_Renamed_Field. The soft keys then keep whatever was assigned
                    // before the throw.
                    try
                    {
                        // Compared with the bag screen above, focus area 1 here offers Choose for
                        // any chosen target, whatever its level.
                        if (TabIndex == 0)
                        {
                            if (FocusDepth == 1)
                            {
                                if (aI_Renamed_Field != null)
                                {
                                    left = new Command(CString.ChooseText, 11103);
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                }
                                if (CCanvas.IsHighResolution)
                                {
                                    SelectItem(3, aI_Renamed_Field);
                                    return;
                                }
                                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, aI_Renamed_Field);
                                return;
                            }
                            else if (FocusDepth == 2)
                            {
                                // An exception from this read is caught by the enclosing handler,
                                // so an invalid select ends the method with the keys assigned so
                                // far.
                                var item = aA_Renamed_Field[select];
                                if (item != null)
                                {
                                    if (CCanvas.IsHighResolution)
                                    {
                                        SelectItem(3, item);
                                    }
                                    else
                                    {
                                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, item);
                                    }
                                    left = new Command(CString.RemoveText, 1605);
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                }
                                // This overwrites the Remove command set just above. Remove
                                // therefore survives only while no aI_Renamed_Field is chosen.
                                if (aI_Renamed_Field != null)
                                {
                                    left = new Command(CString.ChooseText, 1604);
                                }
                            }
                        }
                        else if (TabIndex == 1)
                        {
                            if (player.Char.myChar().bagItems[select] == null)
                            {
                                left = null;
                                ShowItemInfo = false;
                            }
                            else
                            {
                                left = new Command(CString.ChooseText, 11106);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (IsPanelOpen)
                {
                    // Tab 1 on this screen uses action 1606, not 11106, so bag picks here go to a
                    // different action than on the two screens above.
                    if (TabIndex == 0)
                    {
                        if (FocusDepth == 1)
                        {
                            // This screen accepts only items above level 11. Lower levels get
                            // CloseCommand, unlike the bag screen, where the threshold is 0.
                            if (aI_Renamed_Field != null && aI_Renamed_Field.level > 11)
                            {
                                left = new Command(CString.ChooseText, 11103);
                            }
                            else if (aI_Renamed_Field != null)
                            {
                                left = CloseCommand;
                            }
                            else
                            {
                                ShowItemInfo = false;
                            }
                            if (CCanvas.IsHighResolution)
                            {
                                SelectItem(3, aI_Renamed_Field);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, aI_Renamed_Field);
                            return;
                        }
                        else
                        {
                            if (FocusDepth == 2)
                            {
                                var item = aA_Renamed_Field[select];
                                if (item != null)
                                {
                                    if (CCanvas.IsHighResolution)
                                    {
                                        SelectItem(3, item);
                                    }
                                    else
                                    {
                                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11104, item);
                                    }
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                }
                                // The left key for materials follows the same level-11 threshold
                                // as the main slot.
                                if (aI_Renamed_Field != null && aI_Renamed_Field.level > 11)
                                {
                                    // Below level 12 no left key is set in focus area 2, but the
                                    // preview or view key for a highlighted entry is still built
                                    // first.
                                    left = new Command(CString.ChooseText, 1604);
                                    return;
                                }
                            }
                        }
                    }
                    else if (TabIndex == 1)
                    {
                        if (player.Char.myChar().bagItems[select] == null)
                        {
                            left = null;
                            ShowItemInfo = false;
                        }
                        else
                        {
                            left = new Command(CString.ChooseText, 1606);
                        }
                    }
                }
                else if (IsListOpen)
                {
                    if (TabIndex == 0)
                    {
                        // Only "at least two filled" matters, so the count stops at 2 instead of
                        // scanning every slot.
                        int filled = 0;
                        for (int i = 0; i < CombineItems.Length; i++)
                        {
                            if (CombineItems[i] != null)
                            {
                                filled++;
                                // For example, slots [A, null, B, C] stop at index 2 with filled
                                // equal to 2, and C is not counted.
                                if (filled >= 2)
                                {
                                    break;
                                }
                            }
                        }
                        Item item;
                        // A non-null result means an entry of tab 11 is under the cursor, so the
                        // branch builds keys for that entry rather than the Execute key.
                        if ((item = GetItemByTab(11)) != null)
                        {
                            // With fewer than two combine items, a highlighted item offers only
                            // removal.
                            if (filled >= 2)
                            {
                                left = new Command(CString.ChooseText, 11107);
                            }
                            else
                            {
                                left = new Command(CString.RemoveText, 111071);
                            }
                            if (CCanvas.IsHighResolution)
                            {
                                SelectItem(3, item);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11108);
                            return;
                        }
                        else
                        {
                            ShowItemInfo = false;
                            // With nothing highlighted, Execute appears once two or more slots are
                            // filled.
                            if (filled >= 2)
                            {
                                left = new Command(CString.ExecuteText, 11062);
                                return;
                            }
                        }
                    }
                    else if (TabIndex == 1)
                    {
                        if (player.Char.myChar().bagItems[select] != null)
                        {
                            left = new Command(CString.ChooseText, 11109);
                        }
                        else
                        {
                            ShowItemInfo = false;
                            left = null;
                        }
                    }
                }
                else if (IsAlertOpen)
                {
                    if (TabIndex == 0)
                    {
                        int firstKindCount = 0;
                        int secondKindCount = 0;
                        int keyCount = 0;
                        short keyIndex = 0;
                        for (int i = 0; i < CombineItems.Length; i++)
                        {
                            Item entry;
                            if ((entry = CombineItems[i]) != null)
                            {
                                // An entry is classified by info.index first, so one with index
                                // 455 or 456 is never counted as a key even if its Kind is 26.
                                if (entry.info.index == 455)
                                {
                                    firstKindCount++;
                                }
                                else if (entry.info.index == 456)
                                {
                                    secondKindCount++;
                                }
                                else if (entry.info.Kind == 26)
                                {
                                    // Items with info.id 26 count as keys. keyIndex keeps the
                                    // index of the last key seen and keyCount counts all keys, so
                                    // two keys give keyCount 2.
                                    keyIndex = entry.info.index;
                                    // keyIndex is a short holding info.index of the latest key, so
                                    // with two different keys only the second one's index is
                                    // tested below.
                                    keyCount++;
                                }
                            }
                            // Counting stops as soon as one combination is satisfied: 9 items of
                            // index 455, 9 of index 456, a key of index 10 with 3 of 455, or a key
                            // of index 11 with 3 of 456. Entries after that point are not counted,
                            // so the totals can be smaller than the real contents.
                            if (firstKindCount >= 9 || secondKindCount >= 9 || (keyIndex == 10 && firstKindCount >= 3) || (keyIndex == 11 && secondKindCount >= 3))
                            {
                                // For example, [455, 455, key 10, 455, 456] stops after the fourth
                                // entry with firstKindCount 3 and keyIndex 10, so the 456 is not
                                // counted.
                                break;
                            }
                        }
                        Item item;
                        if ((item = GetItemByTab(43)) != null)
                        {
                            // This test is exact. Choose (1601) is offered only when a count is
                            // exactly 9, or exactly 3 with exactly one matching key. Any other mix
                            // offers Remove. For example, 3 of 455 with two keys of index 10 gives
                            // Remove.
                            if ((firstKindCount != 9 && secondKindCount != 9) && (keyIndex != 10 || firstKindCount != 3 || keyCount != 1) && (keyIndex != 11 || secondKindCount != 3 || keyCount != 1))
                            {
                                left = new Command(CString.RemoveText, 111071);
                            }
                            else
                            {
                                // For example, exactly nine of index 455, or three of 456 with
                                // exactly one key of index 11, reaches this Choose key (1601).
                                left = new Command(CString.ChooseText, 1601);
                            }
                            if (CCanvas.IsHighResolution)
                            {
                                // This screen previews with id 43, matching its GetItemByTab(43)
                                // lookup, where the other combine screen uses 3.
                                SelectItem(43, item);
                                return;
                            }
                            center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 1602);
                            return;
                        }
                        else
                        {
                            ShowItemInfo = false;
                            // With no item on the tab, Execute uses the looser ">=" test, and any
                            // key index of 10 or more accepts 3 of either kind.
                            if (firstKindCount >= 9 || secondKindCount >= 9 || (keyIndex >= 10 && (firstKindCount >= 3 || secondKindCount >= 3)))
                            {
                                // For example, three of 456 with one key of index 10 passes this
                                // test, while on the highlighted path above the same mix gets
                                // Remove, because there index 10 pairs only with 455.
                                left = new Command(CString.ExecuteText, 1600);
                                return;
                            }
                        }
                    }
                    else if (TabIndex == 1)
                    {
                        if (player.Char.myChar().bagItems[select] != null)
                        {
                            // Tab 1 here gives any filled bag slot Choose with action 1603; an
                            // empty slot clears the preview flag and the left key.
                            left = new Command(CString.ChooseText, 1603);
                        }
                        else
                        {
                            ShowItemInfo = false;
                            left = null;
                        }
                    }
                }
                else
                {
                    if (IsTradeWindowOpen)
                    {
                        if (TabIndex == 0)
                        {
                            if (FocusDepth == 1)
                            {
                                // OwnTradeItems is read at select without a range check, so select
                                // must be a valid index into the player's own offer list.
                                var item = OwnTradeItems[select];
                                if (item != null)
                                {
                                    // In state 0 the left key locks the offer. In state 1 it
                                    // becomes accept, and only after the unlock time.
                                    if (OwnTradeStage == 0)
                                    {
                                        left = ffG;
                                    }
                                    else if (OwnTradeStage == 1 && PartnerTradeStage > 0 && (TradeConfirmTime - (DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L <= 0L))
                                    {
                                        // The accept key needs PartnerTradeStage above 0 as well.
                                        // Ticks are 100-nanosecond units, so dividing the shifted
                                        // tick count by 10000 and then by 1000 gives whole
                                        // seconds, and accept appears once that value reaches
                                        // TradeConfirmTime.
                                        left = fy;
                                    }
                                    if (CCanvas.IsHighResolution)
                                    {
                                        item = OwnTradeItems[select];
                                        SelectItem(3, item);
                                    }
                                    else
                                    {
                                        // On low resolution the view key is the preset ffE, not a
                                        // new Command as on the partner side below.
                                        center = ffE;
                                    }
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                    if (OwnTradeStage == 0)
                                    {
                                        // An empty own slot in stage 0 gets fx instead of ffG; in
                                        // stage 1 the same timed accept test applies as for a
                                        // filled slot.
                                        left = fx;
                                    }
                                    else if (OwnTradeStage == 1 && PartnerTradeStage > 0 && (TradeConfirmTime - (DateTime.Now.Ticks - 621355968000000000L) / 10000L / 1000L <= 0L))
                                    {
                                        left = fy;
                                    }
                                }
                            }
                            // This is a separate if, not an else-if, but FocusDepth cannot be 1
                            // and 2 at once, so at most one of the two blocks runs.
                            if (FocusDepth == 2)
                            {
                                var item = PartnerTradeItems[select];
                                if (item != null)
                                {
                                    if (CCanvas.IsHighResolution)
                                    {
                                        item = PartnerTradeItems[select];
                                        // Partner items are previewed with id 30, while the
                                        // player's own items above use 3.
                                        SelectItem(30, item);
                                    }
                                    else
                                    {
                                        center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11110);
                                    }
                                }
                                else
                                {
                                    ShowItemInfo = false;
                                }
                            }
                        }
                        else if (TabIndex == 1 && OwnTradeStage == 0)
                        {
                            if (player.Char.myChar().bagItems[select] != null)
                            {
                                left = ffH;
                            }
                            else
                            {
                                // In stage 0 the bag tab offers ConfirmCommand on an empty slot
                                // and ffH on a filled one, so a left key is shown either way.
                                left = ConfirmCommand;
                            }
                        }
                    }
                    else
                    {
                        if (HasBoxData)
                        {
                            if (TabIndex == 0)
                            {
                                var item = GetItemByTab(4);
                                if (item != null)
                                {
                                    // Storage always offers a left key: take out for a filled
                                    // slot, and the empty-slot command otherwise.
                                    left = new Command(CString.TakeOutText, 111101);
                                    if (CCanvas.IsHighResolution)
                                    {
                                        SelectItem(4, item);
                                        return;
                                    }
                                    center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11111);
                                    return;
                                }
                                else
                                {
                                    // An empty storage slot returns at once, so the end step never
                                    // adds a preview on tab 0 of this screen.
                                    left = new Command(CString.EmptySlotText, 11112);
                                    return;
                                }
                            }
                            else if (TabIndex == 1)
                            {
                                if (player.Char.myChar().bagItems[select] != null)
                                {
                                    // Tab 1 offers Store (11113) for a filled bag slot and
                                    // CancelCommand2 for an empty one.
                                    left = new Command(CString.StoreText, 11113);
                                }
                                else
                                {
                                    left = CancelCommand2;
                                }
                            }
                        }
                        else if (IsCommandOpen)
                        {
                            if (TabIndex == 0)
                            {
                                // select is range-checked against itemNhat. Only a value above 0
                                // is treated as an occupied pickup entry; 0 or a negative value
                                // counts as empty.
                                if (select >= 0 && select < player.AutoMNG.itemNhat.Length && player.AutoMNG.itemNhat[select] > 0)
                                {
                                    // A positive itemNhat entry gets the remove-pickup key
                                    // (1100077); the return skips the end step.
                                    left = new Command(CString.RemovePickupText, 1100077);
                                    return;
                                }
                                left = new Command(CString.EmptySlotText, 1100078);
                                return;
                            }
                            else if (TabIndex == 1)
                            {
                                if (player.Char.myChar().bagItems[select] != null)
                                {
                                    // A filled bag slot can be added to the pickup list with
                                    // action 1100079; an empty one gets CancelCommand2.
                                    left = new Command(CString.AddPickupText, 1100079);
                                }
                                else
                                {
                                    left = CancelCommand2;
                                }
                            }
                        }
                    }
                }
            }

            // This step runs only on paths that fell through without returning. While a blocking
            // dialog is up, it adds a preview or view key for the selected bag item.
            if (HasBlockingDialog() && TabIndex == 1 && player.Char.myChar().bagItems[select] != null)
            {
                // Branches that built a center key or previewed an entry have already returned, so
                // this mostly serves the tab-1 bag paths that end without a return, adding a view
                // key beside the left key they set.
                if (CCanvas.IsHighResolution)
                {
                    SelectItem(3, player.Char.myChar().bagItems[select]);
                    return;
                }
                center = new Command(CCanvas.HasPointerEvents ? CString.ViewText : string.Empty, 11114);
            }
        }
        /// <summary>
        /// Computes the popup rectangle into the static PopupX, PopupY, PopupWidth and PopupHeight
        /// fields from a requested size and the current screen size. The size override, centering,
        /// high-resolution widening and top clamps run in that order, and each later step works on
        /// the result of the earlier ones.
        /// </summary>
        public static void SetPopupBounds(int width, int height)
        {
            // On a 128-pixel-wide screen, or one at most 208 tall, the requested size is ignored
            // and 126 by 160 is used.
            if (CCanvas.ScreenWidth == 128 || CCanvas.ScreenHeight <= 208)
            {
                width = 126;
                height = 160;
            }
            // The stored size is the one after the small-screen override, so callers on a
            // 128-pixel-wide screen get 126 by 160 whatever they passed.
            PopupWidth = width;
            PopupHeight = height;
            // The box is centered on ButtonBaseX and HalfScreenHeight. For example, with height
            // 160 and HalfScreenHeight 120, PopupY is 40.
            PopupX = ButtonBaseX - width / 2;
            PopupY = HalfScreenHeight - height / 2;
            // Screens up to 250 pixels tall move the box up by 10 pixels.
            if (CCanvas.ScreenHeight <= 250)
            {
                // For example, PopupY 40 on a 240-pixel-tall screen becomes 30; on a
                // 260-pixel-tall screen it stays 40.
                PopupY -= 10;
            }
            // On high resolution inside GameScr with the menu unlocked, only the width changes: it
            // becomes 310 and is centered on ScreenWidth instead of ButtonBaseX.
            if (CCanvas.IsHighResolution && !IsMenuLocked() && CCanvas.curScr is GameScr)
            {
                PopupWidth = 310;
                // For example, with ScreenWidth 640 the box is 310 wide and PopupX is 320 - 155 =
                // 165. PopupHeight and PopupY keep the values computed above.
                PopupX = ScreenWidth / 2 - PopupWidth / 2;
            }
            // The clamps run in order. The floor of -10 applies everywhere, screens taller than
            // 208 are then raised to 0, and exactly 208 is raised to 10. Shorter screens may keep
            // a PopupY down to -10.
            if (PopupY < -10)
            {
                PopupY = -10;
            }
            if (CCanvas.ScreenHeight > 208 && PopupY < 0)
            {
                PopupY = 0;
            }
            if (CCanvas.ScreenHeight == 208 && PopupY < 10)
            {
                // For example, a PopupY of -15 ends at -10 on a 200-pixel screen, at 0 on a
                // 240-pixel screen, and at 10 on a 208-pixel screen.
                PopupY = 10;
            }
        }
        /// <summary>
        /// Draws the skill's level requirement and, for skills with a nonzero useType, impact, mana
        /// cost, range and cooldown. Each drawn line moves CenterOffset down by 12 pixels.
        /// </summary>
        private void DrawSkillDetail(mGraphics g, player.Skill skill)
        {
            // The requirement turns red while the player's level is below it.
            if (player.Char.myChar().level >= skill.RequiredLevel)
            {
                // CenterOffset += 12 is evaluated as the y argument, so the text is drawn at the
                // advanced offset: a starting CenterOffset of 100 puts this line at 112.
                mFont.Tahoma7White.drawString(g, CString.RequiredLevelText + " " + skill.RequiredLevel, ContentX + 5, CenterOffset += 12, 0);
            }
            else
            {
                // The red line uses the same text and the same offset step, so only the font color
                // shows whether the requirement is met.
                mFont.Tahoma7Red.drawString(g, CString.RequiredLevelText + " " + skill.RequiredLevel, ContentX + 5, CenterOffset += 12, 0);
            }
            if (skill.info.useType != 0)
            {
                // This counts the four stat lines drawn below. The requirement line is counted
                // after the block, so LineCount grows by 5 or 1.
                LineCount += 4;
                // The four stat lines are drawn only when useType is nonzero; with useType 0 only
                // the requirement line appears and CenterOffset moves by 12 in total.
                mFont.Tahoma7White.drawString(g, CString.ImpactText + ": " + skill.Impact, ContentX + 5, CenterOffset += 12, 0);
                mFont.Tahoma7White.drawString(g, CString.ManaCostText + ": " + skill.mpUse, ContentX + 5, CenterOffset += 12, 0);
                mFont.Tahoma7White.drawString(g, CString.RangeText + ": " + skill.RangeX, ContentX + 5, CenterOffset += 12, 0);
                string seconds;
                // timeSpeed is in milliseconds. Whole seconds print without decimals, for example
                // 3000 becomes "3". Otherwise one decimal is kept when the remainder is a multiple
                // of 100 and two are kept when it is not: 1500 becomes "1.5" and 1250 becomes
                // "1.25".
                if (skill.timeSpeed % 1000 == 0)
                {
                    // An exact multiple of 1000 is printed with Convert.ToString of the integer
                    // quotient, for example 4000 becomes "4".
                    seconds = Convert.ToString(skill.timeSpeed / 1000);
                }
                else
                {
                    int rest = skill.timeSpeed % 1000;
                    // The decimal point is a literal ".", so the text does not depend on a
                    // culture's decimal separator; for example, 2300 gives rest 300 and prints
                    // "2.3".
                    seconds = skill.timeSpeed / 1000 + "." + (rest % 100 == 0 ? rest / 100 : rest / 10);
                }
                // The cooldown line is assembled from the CooldownText label, ": ", the seconds
                // text, a space and the SecondsText label, in that order.
                mFont.Tahoma7White.drawString(g, new System.Text.StringBuilder(Convert.ToString(CString.CooldownText)).Append(": ").Append(seconds).Append(" ").Append(CString.SecondsText).ToString(), ContentX + 5, CenterOffset += 12, 0);
            }
            LineCount++;
        }

        /// <summary>
        /// Draws each skill property below the details. A property wider than 145 pixels is wrapped
        /// at that width, and every drawn line adds 12 to CenterOffset and 1 to LineCount.
        /// </summary>
        private void DrawSkillProperties(mGraphics g, player.Skill skill)
        {
            // Properties are drawn in the order they appear in propertis, each starting on a new
            // line at ContentX + 5.
            foreach (player.SkillPro skillPro in skill.propertis)
            {
                // The 145-pixel test and the wrap width must match, or a line just over the limit
                // would wrap into a single piece.
                if (mFont.Tahoma7White.getWidth(skillPro.GetDescription()) > 145)
                {
                    // WrapLines splits the description at 145 pixels for the same Tahoma7White
                    // font that measured it, so the wrapped pieces match the width test above.
                    ElementVector<string> lines = mFont.Tahoma7White.WrapLines(skillPro.GetDescription(), 145);
                    for (int i = 0; i < lines.size(); i++)
                    {
                        // Each wrapped piece advances CenterOffset by 12 before it is drawn, so a
                        // property split into three pieces moves the offset by 36.
                        mFont.Tahoma7White.drawString(g, lines.elementAt(i), ContentX + 5, CenterOffset += 12, 0);
                        LineCount++;
                    }
                }
                else
                {
                    // A description of 145 pixels or less is drawn whole on a single line.
                    mFont.Tahoma7White.drawString(g, skillPro.GetDescription(), ContentX + 5, CenterOffset += 12, 0);
                    LineCount++;
                }
            }
        }
    }
}
