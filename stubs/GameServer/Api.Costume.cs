// Stand-in for the game server's costume, colour, palette, summon level reward and profile endpoints.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// The colour parts by index (0 hair, 1 top, 2 eye), as the palette rows and the paths.
        /// </summary>
        private static readonly string[] ColorParts = { "hair", "top", "eye" };

        /// <summary>
        /// The goods type of each colour part, as the client's DataHandler.AddGoods files them
        /// (DataHandler.cs:702-704) and Grant keeps them.
        /// </summary>
        private static readonly int[] ColorGoods = { eRewardType.PRO_TYPE_COLOR_EYE, eRewardType.PRO_TYPE_COLOR_SKIN, eRewardType.PRO_TYPE_COLOR_HAIR };

        private static int ColorPart(string part)
        {
            int i = Array.IndexOf(ColorParts, part);
            if (i < 0) throw Refuse("no such colour part: " + part);
            return i;
        }

        private static nIdCnt[] ColorRows(nPlayData p, int part)
        {
            return part == 0 ? p.playColorHair : part == 1 ? p.playColorTop : p.playColorEye;
        }

        private static int ColorCount(nPlayData p, int part, int id)
        {
            nIdCnt row = Array.Find(ColorRows(p, part), x => x.sid == id);
            return row != null ? row.cnt : 0;
        }

        private static nCostumeReturn CostumeReturn(Slot slot, nGoods[] result)
        {
            nCostumeReturn ret = new nCostumeReturn();
            ret.result = result ?? new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playCostumeInfo = slot.Play.playCostumeInfo;
            return ret;
        }

        /// <summary>
        /// costume/outfit and costume/weapon: wears an owned outfit or weapon skin (sid).
        /// </summary>
        private static nCostumeReturn CostumeWear(Slot slot, nIdCnt req, bool bweapon)
        {
            nPlayData p = slot.Play;
            if (Array.IndexOf(bweapon ? p.playCostumeWeapon : p.playCostumeOutfit, req.sid) < 0) throw Refuse("costume not owned: " + req.sid);
            if (bweapon) p.playCostumeInfo.weaponId = req.sid;
            else p.playCostumeInfo.outfitId = req.sid;
            return CostumeReturn(slot, null);
        }

        /// <summary>
        /// costume/color: dyes a part with a colour that sits in one of its open palette slots.
        /// </summary>
        private static nCostumeReturn ColorSet(Slot slot, nColorPost req)
        {
            cPlayCostume c = slot.Play.playCostumeInfo;
            if (req.colorType < 0 || req.colorType >= ColorParts.Length) throw Refuse("no such colour part: " + req.colorType);
            if (req.colorId <= 0 || Array.IndexOf(c.paletteSlots[req.colorType], req.colorId, 0, c.paletteOpens[req.colorType]) < 0) throw Refuse("colour not in the palette: " + req.colorId);
            switch (req.colorType)
            {
                case 0: c.hairColor = req.colorId; break;
                case 1: c.topColor = req.colorId; break;
                default: c.eyeColor = req.colorId; break;
            }
            return CostumeReturn(slot, null);
        }

        /// <summary>
        /// costume/slot/{part}: opens the part's next palette slot, up to colorSlotMax, for
        /// colorSlotPrice dia.
        /// </summary>
        private static nCostumeReturn ColorSlotOpen(AccountState state, Slot slot, string part)
        {
            int i = ColorPart(part);
            cPlayCostume c = slot.Play.playCostumeInfo;
            dConst k = state.System.constData;
            if (c.paletteOpens[i] >= Math.Min(k.colorSlotMax, c.paletteSlots[i].Length)) throw Refuse("every palette slot is open");
            PayDia(slot.Play.playCurrency, k.colorSlotPrice);
            c.paletteOpens[i]++;
            return CostumeReturn(slot, null);
        }

        /// <summary>
        /// costume/palette/{part}: puts one owned copy of a colour in an open palette slot; the
        /// colour that was there is not given back.
        /// </summary>
        private static nCostumeReturn ColorPalette(Slot slot, string part, nColorPost req)
        {
            int i = ColorPart(part);
            nPlayData p = slot.Play;
            cPlayCostume c = p.playCostumeInfo;
            if (req.slot < 0 || req.slot >= c.paletteOpens[i]) throw Refuse("palette slot not open: " + req.slot);
            if (ColorCount(p, i, req.colorId) <= 0) throw Refuse("colour not owned: " + req.colorId);
            Array.Find(ColorRows(p, i), x => x.sid == req.colorId).cnt--;
            c.paletteSlots[i][req.slot] = req.colorId;
            return CostumeReturn(slot, null);
        }

        /// <summary>
        /// costume/compose/{part}: colorComposeCount copies of a colour make one of the next
        /// colour of the table (the last makes the first).
        /// </summary>
        private static nCostumeReturn ColorCompose(AccountState state, Slot slot, string part, nColorPost req)
        {
            int i = ColorPart(part);
            nPlayData p = slot.Play;
            int need = state.System.constData.colorComposeCount;
            List<int> ids = new List<int>();
            foreach (dColor clr in state.System.sysColor) ids.Add(clr.id);
            ids.Sort();
            int index = ids.IndexOf(req.colorId);
            if (index < 0) throw Refuse("no such colour: " + req.colorId);
            if (ColorCount(p, i, req.colorId) < need) throw Refuse("not enough copies of colour " + req.colorId);
            Array.Find(ColorRows(p, i), x => x.sid == req.colorId).cnt -= need;
            return CostumeReturn(slot, new[] { Grant(slot, ColorGoods[i], ids[(index + 1) % ids.Count], 1) });
        }

        /// <summary>
        /// gacha/reward/{weapon|armor|acc}: the reward of the next level reached and not yet
        /// claimed (the gacha*Reward counters hold the last level claimed).
        /// </summary>
        private static nGoodsGet GachaReward(AccountState state, Slot slot, string kind)
        {
            nSystemData s = state.System;
            cPlayData u = slot.Play.playUser;
            nGoods[] result;
            switch (kind)
            {
                case "weapon": result = GachaLevelReward(slot, s.sysGachaWeaponCount, u.gachaWeaponLv, ref u.gachaWeaponReward); break;
                case "armor": result = GachaLevelReward(slot, s.sysGachaArmorCount, u.gachaArmorLv, ref u.gachaArmorReward); break;
                case "acc": result = GachaLevelReward(slot, s.sysGachaAccCount, u.gachaAccLv, ref u.gachaAccReward); break;
                default: throw Refuse("no such gacha reward: " + kind);
            }
            nGoodsGet ret = new nGoodsGet();
            ret.result = result;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static nGoods[] GachaLevelReward(Slot slot, dGachaLevel[] levels, int lv, ref int reward)
        {
            if (reward >= lv) throw Refuse("no summon level reward waiting");
            reward++;
            return Grant(slot, levels[Math.Min(reward, levels.Length) - 1].rewards);
        }

        /// <summary>
        /// profile/icon and profile/title: unlocks an icon or title not owned yet; the answer
        /// carries it as goods (type 800/801).
        /// </summary>
        private static nGoodsGet ProfileUnlock(AccountState state, Slot slot, nIdCnt req, bool btitle)
        {
            nPlayData p = slot.Play;
            bool bknown = btitle ? Array.Exists(state.System.sysProfileTitle, t => t.id == req.sid) : Array.Exists(state.System.sysProfileIcon, t => t.id == req.sid);
            if (!bknown) throw Refuse("no such " + (btitle ? "title: " : "icon: ") + req.sid);
            if (Array.IndexOf(btitle ? p.playProfileTitle : p.playProfileIcon, req.sid) >= 0) throw Refuse("already owned: " + req.sid);

            nGoodsGet ret = new nGoodsGet();
            ret.result = new[] { Grant(slot, btitle ? eRewardType.PRO_TYPE_TITLE : eRewardType.PRO_TYPE_ICON, req.sid, 1) };
            ret.playCurrency = p.playCurrency;
            return ret;
        }

        /// <summary>
        /// profile/change/icon and profile/change/title: wears an owned icon or title.
        /// </summary>
        private static nGoodsGet ProfileChange(Slot slot, nIdCnt req, bool btitle)
        {
            nPlayData p = slot.Play;
            if (Array.IndexOf(btitle ? p.playProfileTitle : p.playProfileIcon, req.sid) < 0) throw Refuse("not owned: " + req.sid);
            if (btitle) p.playUser.playerTitle = req.sid;
            else p.playUser.playerIcon = req.sid;

            nGoodsGet ret = new nGoodsGet();
            ret.result = new nGoods[0];
            ret.playCurrency = p.playCurrency;
            return ret;
        }
    }
}
