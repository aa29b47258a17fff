/*
 * An inventory item that pairs a shared ItemInfo template with its own options, level, prices,
 * lock flag and expiry. mClone and Upgrade build copies, and Upgrade shifts option hit values by a
 * per-index step so that a preview shows the stats at another level. The remaining members
 * classify the item by template Kind or by KindCode, and format the expiry value either as a date
 * or as a remaining-time string.
 */
using Library;
using javax.microedition.lcdui;
namespace model
{
    public sealed class Item
    {
        public ItemInfo info;
        public ElementVector<HitLabel> Options;
        public int Position;
        public int index;
        public int numb;
        /// <summary>
        /// In milliseconds; GetExpiryDate reads it as an absolute time and GetRemainingText as a
        /// duration, and both treat 0 or less as no expiry.
        /// </summary>
        public long ExpireMillis;
        public bool IsPreview;
        public int property;
        public int level;
        public int BuyCoin = 0;
        public int BuyYen;
        public int muaLuong;
        public int SellYen;
        public int KindCode;
        public bool IsLocked;
        public ItemGroup2 Group;
        public int Extra;
        public Image img;

        /// <summary>
        /// Equipment means a template Kind of 0 to 15; IsArmorSlot, IsAccessorySlot and
        /// IsHelmetSlot split part of that range into 0/2/4/6/8, 3/5/7/9 and 1.
        /// </summary>
        public bool Eqiup
        {
            get
            {
                return info.Kind >= 0 && info.Kind <= 15;
            }
        }

        /// <summary>
        /// info is shared rather than copied, while each option becomes a new HitLabel holding the
        /// same Value and Hits, so changing Hits on the clone leaves this item untouched; Group,
        /// Extra and img are not carried over.
        /// </summary>
        public Item mClone()
        {
            Item b = new Item();
            b.info = this.info;
            if (this.Options != null)
            {
                b.Options = new ElementVector<HitLabel>();
                for (int t = 0; t < this.Options.size(); t++)
                {
                    HitLabel u = new HitLabel();
                    u.Value = this.Options.elementAt(t).Value;
                    u.Hits = this.Options.elementAt(t).Hits;
                    b.Options.addElement(u);
                }
            }
            b.Position = this.Position;
            b.index = this.index;
            b.numb = this.numb;
            b.ExpireMillis = this.ExpireMillis;
            b.IsPreview = this.IsPreview;
            b.property = this.property;
            b.level = this.level;
            b.BuyCoin = this.BuyCoin;
            b.BuyYen = this.BuyYen;
            b.muaLuong = this.muaLuong;
            b.SellYen = this.SellYen;
            b.KindCode = this.KindCode;
            b.IsLocked = this.IsLocked;
            return b;
        }

        /// <summary>
        /// Returns a preview clone and leaves this item unchanged. Each option's Hits moves by the
        /// level difference times a step chosen by Value.index: 15 for 6-7, 10 for 8, 9 and 19, 5
        /// for 10-15, 17, 18 and 20, 150 for 21-26, and 3 for 16; other indexes keep their value.
        /// Example: going from level 2 to 5, an index-8 option at 40 becomes 40 + 3*10 = 70.
        /// </summary>
        public Item Upgrade(int newLevel)
        {
            Item b = this.mClone();
            b.IsPreview = true;
            int t;
            // A same-level request returns the preview with its hits unchanged, and a lower level
            // gives a negative difference that lowers the hits.
            if ((t = newLevel - b.level) == 0)
            {
                return b;
            }
            b.level = newLevel;
            if (b.Options != null)
            {
                for (int v = 0; v < b.Options.size(); v++)
                {
                    HitLabel w = b.Options.elementAt(v);
                    HitLabel u = w;
                    if (w.Value.index == 6 || u.Value.index == 7)
                    {
                        u.Hits += t * 15;
                    }
                    else if (u.Value.index == 8 || u.Value.index == 9 || u.Value.index == 19)
                    {
                        u.Hits += t * 10;
                    }
                    else if (u.Value.index == 10 || u.Value.index == 11 || u.Value.index == 12 || u.Value.index == 13 || u.Value.index == 14 || u.Value.index == 15 || u.Value.index == 17 || u.Value.index == 18 || u.Value.index == 20)
                    {
                        u.Hits += t * 5;
                    }
                    else if (u.Value.index == 21 || u.Value.index == 22 || u.Value.index == 23 || u.Value.index == 24 || u.Value.index == 25 || u.Value.index == 26)
                    {
                        u.Hits += t * 150;
                    }
                    else if (u.Value.index == 16)
                    {
                        u.Hits += t * 3;
                    }
                }
            }
            return b;
        }

        public bool IsSpecialGroup()
        {
            return this.info.Kind >= 29 && this.info.Kind <= 33;
        }

        /// <summary>
        /// Fields 11, 12, 5, 2 and 1 are read as hour, minute, day, month and year, following the
        /// Java Calendar numbering in which months start at 0, hence the +1.
        /// </summary>
        public string GetExpiryDate()
        {
            if (this.ExpireMillis <= 0L)
            {
                return CString.bO;
            }
            SupportClass.CalendarClass x = new SupportClass.CalendarClass();
            x.SetTimeInMilliseconds(this.ExpireMillis);
            int b = x.Get(11);
            int t = x.Get(12);
            int u = x.Get(5);
            int v = x.Get(2) + 1;
            int w = x.Get(1);
            return string.Concat(new object[]
            {
                u,
                "/",
                v,
                "/",
                w,
                " ",
                b,
                "h",
                t,
                "'"
            });
        }

        /// <summary>
        /// Picks the largest unit the duration reaches (30-day months, weeks, days, hours, minutes)
        /// and shows the whole count of that unit with its label. Example: 200,000,000 ms is
        /// 200,000 s, which is below 604,800 but above 86,400, so it gives 2 with CString.eR. Under
        /// 60 seconds the result is an empty string.
        /// </summary>
        public string GetRemainingText()
        {
            if (this.ExpireMillis > 0L)
            {
                if (this.ExpireMillis / 1000L < 2592000L)
                {
                    if (this.ExpireMillis / 1000L < 604800L)
                    {
                        if (this.ExpireMillis / 1000L < 86400L)
                        {
                            if (this.ExpireMillis / 1000L < 3600L)
                            {
                                if (this.ExpireMillis / 1000L < 60L)
                                {
                                    return "";
                                }
                                return string.Concat((object)(this.ExpireMillis / 1000L / 60L), (object)" ", (object)CString.eU);
                            }
                            else
                            {
                                return string.Concat((object)(this.ExpireMillis / 1000L / 3600L), (object)" ", (object)CString.eS);
                            }
                        }
                        else
                        {
                            return string.Concat((object)(this.ExpireMillis / 1000L / 86400L), (object)" ", (object)CString.eR);
                        }
                    }
                    else
                    {
                        return string.Concat((object)(this.ExpireMillis / 1000L / 604800L), (object)" ", (object)CString.eQ);
                    }
                }
                else
                {
                    return string.Concat((object)(this.ExpireMillis / 1000L / 2592000L), (object)" ", (object)CString.eP);
                }
            }
            else
            {
                return CString.bO;
            }
        }

        /// <summary>
        /// Only special-group items (Kind 29 to 33) keep an expiry; every other item is reset to 0,
        /// after which both expiry texts return CString.bO.
        /// </summary>
        public void ClearExpiryIfInvalid()
        {
            if (!this.IsSpecialGroup())
            {
                this.ExpireMillis = 0L;
            }
        }

        public bool IsConsumableType()
        {
            return this.KindCode == 5 || this.KindCode == 3 || this.KindCode == 4 || this.KindCode == 39;
        }

        /// <summary>
        /// KindCode 34 passes both IsBuffKind and IsFragmentKind.
        /// </summary>
        public bool IsUsableKind()
        {
            return this.IsBuffKind() || (this.IsCardKind() || this.IsBadgeKind() || this.IsMaskKind() || this.IsFragmentKind());
        }

        public bool IsBuffKind()
        {
            return this.KindCode == 20 || this.KindCode == 21 || this.KindCode == 22 || this.KindCode == 23 || this.KindCode == 24 || this.KindCode == 25 || this.KindCode == 26 || this.KindCode == 27 || this.KindCode == 28 || this.KindCode == 29 || this.KindCode == 16 || this.KindCode == 17 || this.KindCode == 18 || this.KindCode == 19 || this.KindCode == 2 || this.KindCode == 6 || this.KindCode == 8 || this.KindCode == 34;
        }

        public bool IsCraftKind()
        {
            return this.KindCode == 7 || this.KindCode == 9;
        }

        public bool IsCardKind()
        {
            return this.KindCode == 14;
        }

        public bool IsBadgeKind()
        {
            return this.KindCode == 15;
        }

        public bool IsMaskKind()
        {
            return this.KindCode == 32;
        }

        public bool IsFragmentKind()
        {
            return this.KindCode == 34;
        }

        public bool IsAtLevel()
        {
            return this.GetRequiredTier() == this.level;
        }

        /// <summary>
        /// Maps the template level requirement to a tier: 1-19 gives 4, 20-39 gives 8, 40-49 gives
        /// 12, 50-59 gives 14, and anything else, including 0 or negative, gives 16. IsAtLevel
        /// compares the item level against this value.
        /// </summary>
        public int GetRequiredTier()
        {
            if (this.info.lvRequire > 0 && this.info.lvRequire < 20)
            {
                return 4;
            }
            else if (this.info.lvRequire >= 20 && this.info.lvRequire < 40)
            {
                return 8;
            }
            else if (this.info.lvRequire >= 40 && this.info.lvRequire < 50)
            {
                return 12;
            }
            else if (this.info.lvRequire >= 50 && this.info.lvRequire < 60)
            {
                return 14;
            }
            else
            {
                return 16;
            }
        }

        public bool IsArmorSlot()
        {
            return this.info.Kind == 0 || this.info.Kind == 2 || this.info.Kind == 4 || this.info.Kind == 6 || this.info.Kind == 8;
        }

        public bool IsAccessorySlot()
        {
            return this.info.Kind == 3 || this.info.Kind == 5 || this.info.Kind == 7 || this.info.Kind == 9;
        }

        public bool IsHelmetSlot()
        {
            return this.info.Kind == 1;
        }
    }
}
