// Stand-in for the game server's shop, pass, ad buff, box and summon endpoints.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// buyingType 1 is a store purchase: ad-remove packs (reward type 3) and passes are granted
        /// at once, other packs arrive by mail. buyingType 100 costs buyingCnt of currency
        /// buyingId (99: mileage) per pack; other types (ads) cost nothing.
        /// </summary>
        private static nShopBuyReturn ShopBuy(AccountState state, Slot slot, nIdBuyCnt req)
        {
            dShop shop = Array.Find(state.System.sysShop, s => s.id == req.sid);
            if (shop == null) throw Refuse("no such shop item: " + req.sid);
            int count = Math.Max(1, req.buyCnt);
            nPlayData p = slot.Play;
            sShopPlay row = Array.Find(p.playShop, s => s.sid == shop.id);
            if (row == null)
            {
                row = new sShopPlay { sid = shop.id, refreshAt = DateTime.MaxValue };
                List<sShopPlay> rows = new List<sShopPlay>(p.playShop) { row };
                p.playShop = rows.ToArray();
            }
            // A daily item's counter starts over at the next midnight (UTC) after a purchase.
            DateTime now = AccountState.Now();
            if (now >= row.refreshAt) row.buyCnt = 0;
            if (shop.limitCnt > 0 && row.buyCnt + count > shop.limitCnt) throw Refuse("shop limit reached");

            nGoods[] result = new nGoods[0];
            if (shop.buyingType == 100)
            {
                if (shop.buyingId == 99)
                {
                    if (p.playCurrency.mileage < shop.buyingCnt * count) throw Refuse("not enough mileage");
                    p.playCurrency.mileage -= shop.buyingCnt * count;
                }
                else Pay(p.playCurrency, shop.buyingId, shop.buyingCnt * count);
            }

            if (shop.shopType == eShopType.Pass)
            {
                nReward r = shop.rewards[0];
                sPassPlay pass = Array.Find(p.playPass, s => s.sid == r.rewardId);
                int page = (int)r.rewardCount;
                if (pass != null && page >= 0 && page < pass.isPaid.Length) pass.isPaid[page] = true;
            }
            else if (shop.buyingType == 1 && shop.rewards[0].rewardType != eRewardType.PRO_TYPE_ADREMOVE)
            {
                dMail mail = new dMail();
                mail.id = "shop" + shop.id + "-" + (row.totalCnt + 1);
                mail.header = "Shop";
                mail.title = shop.productId ?? "";
                mail.rewards = new nReward[shop.rewards.Length];
                for (int i = 0; i < shop.rewards.Length; i++)
                    mail.rewards[i] = AccountState.Reward(shop.rewards[i].rewardType, shop.rewards[i].rewardId, shop.rewards[i].rewardCount * count);
                mail.endAt = AccountState.Now().AddDays(30);
                mail.readAt = DateTime.MinValue;
                slot.Mails.Add(mail);
            }
            else result = Grant(slot, shop.rewards, count);

            if (shop.buyingType == 1) p.playCurrency.mileage += shop.mileage * count;
            row.buyCnt += count;
            row.totalCnt += count;
            row.refreshAt = shop.refreshType == eRefreshType.Daily ? now.Date.AddDays(1) : DateTime.MaxValue;

            nShopBuyReturn ret = new nShopBuyReturn();
            ret.result = result;
            ret.playCurrency = p.playCurrency;
            ret.playShop = row;
            return ret;
        }

        /// <summary>
        /// Claims a pass page (cnt) up to level lv: the free rewards, and the paid ones when the
        /// page is bought. Levels already claimed are refused.
        /// </summary>
        private static nPassRewardReturn PassReward(AccountState state, Slot slot, nIdLvInfo req)
        {
            dPass pass = Array.Find(state.System.sysPass, s => s.id == req.sid);
            sPassPlay play = Array.Find(slot.Play.playPass, s => s.sid == req.sid);
            if (pass == null || play == null) throw Refuse("no such pass: " + req.sid);
            int page = req.cnt;
            if (page < 0 || page >= play.haveLvFrees.Length) throw Refuse("no such pass page: " + page);
            int first = page * pass.passUnit;
            int last = Math.Min(Math.Min(req.lv, (page + 1) * pass.passUnit), pass.levels.Length);

            List<nReward> rewards = new List<nReward>();
            for (int lv = Math.Max(play.haveLvFrees[page], first) + 1; lv <= last; lv++)
            {
                dPassLevel l = pass.levels[lv - 1];
                rewards.Add(AccountState.Reward(l.freeRewardType, l.freeRewardId, l.freeReward));
            }
            if (play.isPaid[page])
            {
                for (int lv = Math.Max(play.haveLvPaids[page], first) + 1; lv <= last; lv++)
                {
                    dPassLevel l = pass.levels[lv - 1];
                    rewards.Add(AccountState.Reward(l.paidRewardType, l.paidRewardId, l.paidReward));
                }
                play.haveLvPaids[page] = Math.Max(play.haveLvPaids[page], last);
            }
            if (rewards.Count == 0) throw Refuse("pass reward already taken");
            play.haveLvFrees[page] = Math.Max(play.haveLvFrees[page], last);

            nPassRewardReturn ret = new nPassRewardReturn();
            ret.result = Grant(slot, rewards);
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        /// <summary>
        /// The client levels its ad buffs; the server keeps what it sends.
        /// </summary>
        private static nAdBuffReturn BuffUp(Slot slot, nAdBuffReturn req)
        {
            if (req.playBuff == null) throw Refuse("no buff");
            slot.Play.playBuff = req.playBuff;
            nAdBuffReturn ret = new nAdBuffReturn();
            ret.playBuff = slot.Play.playBuff;
            return ret;
        }

        /// <summary>
        /// Opens cnt boxes of id sid: a gear box gives gear of its rarity and grade, a pet box pet
        /// spirits of its rarity, the day box dia, the others stones and colors.
        /// </summary>
        private static nGoodsGet BoxOpen(AccountState state, Slot slot, nIdCnt req)
        {
            nPlayData p = slot.Play;
            nIdCnt have = Array.Find(p.playBox, b => b.sid == req.sid);
            dBox box = Array.Find(state.System.sysBox, b => b.id == req.sid);
            if (box == null || req.cnt <= 0) throw Refuse("no such box: " + req.sid);
            if (have == null || have.cnt < req.cnt) throw Refuse("not enough boxes");
            have.cnt -= req.cnt;

            Random rng = state.Rng;
            List<nReward> rolls = new List<nReward>();
            for (int i = 0; i < req.cnt; i++)
            {
                if (box.id < 100)
                {
                    int[] types = { eRewardType.PRO_TYPE_WEAPON, eRewardType.PRO_TYPE_CAPE, eRewardType.PRO_TYPE_HAT, eRewardType.PRO_TYPE_SHOES, eRewardType.PRO_TYPE_EARRING, eRewardType.PRO_TYPE_NECKLACE, eRewardType.PRO_TYPE_RING };
                    int itype = types[rng.Next(types.Length)];
                    dGear gear = PickGear(rng, GearTable(state.System, itype), box.rarity, box.grade);
                    rolls.Add(AccountState.Reward(itype, gear.id, 1));
                }
                else if (box.id < 200)
                {
                    dPet[] pets = Array.FindAll(state.System.sysPet, x => x.rarity == box.rarity);
                    if (pets.Length == 0) pets = state.System.sysPet;
                    rolls.Add(AccountState.Reward(eRewardType.PRO_TYPE_PET_PIECE, pets[rng.Next(pets.Length)].id, box.grade));
                }
                else if (box.id == 200) rolls.Add(AccountState.Reward(eRewardType.PRO_TYPE_POINT, eRewardType.POINT_ID_DIA, 10));
                else if (box.id == 300) rolls.Add(AccountState.Reward(eRewardType.PRO_TYPE_POINT, 15, 1));
                else
                {
                    dColor[] colors = state.System.sysColor;
                    rolls.Add(AccountState.Reward(eRewardType.PRO_TYPE_COLOR_HAIR, colors[rng.Next(colors.Length)].id, 1));
                }
            }

            nGoodsGet ret = new nGoodsGet();
            ret.result = Grant(slot, Merge(rolls));
            ret.playCurrency = p.playCurrency;
            return ret;
        }

        /// <summary>
        /// gacha/{weapon|armor|acc|treasure}/{n}: pays the table's dia price per summon, rolls the
        /// rarity from the gacha level's rates and the grade from the grade weights, raises the
        /// gacha exp and level, counts the summons in the records, and grants one gacha point per
        /// summon; the answer carries the kind's level and exp.
        /// </summary>
        private static nGachaReturn Gacha(AccountState state, Slot slot, string kind, int count)
        {
            nSystemData s = state.System;
            nPlayData p = slot.Play;
            cPlayData u = p.playUser;
            Random rng = state.Rng;
            List<nReward> rolls = new List<nReward>();
            switch (kind)
            {
                case "weapon":
                    PayDia(p.playCurrency, s.constData.gachaWeaponPrice * count);
                    for (int i = 0; i < count; i++)
                        rolls.Add(RollGear(rng, s, new[] { eRewardType.PRO_TYPE_WEAPON }, s.sysGachaWeaponCount, u.gachaWeaponLv, s.sysGachaWeaponGrade));
                    GachaExp(s.sysGachaWeaponCount, count, ref u.gachaWeaponLv, ref u.gachaWeaponExp);
                    p.playCurrency.gachaWeapon += count;
                    p.playRecordTotal.gachaWeaponCnt += count;
                    p.playRecordDaily.gachaWeaponCnt += count;
                    break;
                case "armor":
                    PayDia(p.playCurrency, s.constData.gachaArmorPrice * count);
                    for (int i = 0; i < count; i++)
                        rolls.Add(RollGear(rng, s, new[] { eRewardType.PRO_TYPE_CAPE, eRewardType.PRO_TYPE_HAT, eRewardType.PRO_TYPE_SHOES }, s.sysGachaArmorCount, u.gachaArmorLv, s.sysGachaArmorGrade));
                    GachaExp(s.sysGachaArmorCount, count, ref u.gachaArmorLv, ref u.gachaArmorExp);
                    p.playCurrency.gachaArmor += count;
                    p.playRecordTotal.gachaArmorCnt += count;
                    p.playRecordDaily.gachaArmorCnt += count;
                    break;
                case "acc":
                    PayDia(p.playCurrency, s.constData.gachaAccPrice * count);
                    for (int i = 0; i < count; i++)
                        rolls.Add(RollGear(rng, s, new[] { eRewardType.PRO_TYPE_EARRING, eRewardType.PRO_TYPE_NECKLACE, eRewardType.PRO_TYPE_RING }, s.sysGachaAccCount, u.gachaAccLv, s.sysGachaAccGrade));
                    GachaExp(s.sysGachaAccCount, count, ref u.gachaAccLv, ref u.gachaAccExp);
                    p.playCurrency.gachaAcc += count;
                    p.playRecordTotal.gachaAccCnt += count;
                    p.playRecordDaily.gachaAccCnt += count;
                    break;
                case "treasure":
                    PayDia(p.playCurrency, s.constData.gachaTreasurePrice * count);
                    for (int i = 0; i < count; i++)
                        rolls.Add(AccountState.Reward(eRewardType.PRO_TYPE_TREASURE, s.sysGearTreasure[rng.Next(s.sysGearTreasure.Length)].id, 1));
                    p.playCurrency.gachaTreasure += count;
                    p.playRecordTotal.gachaTreasureCnt += count;
                    p.playRecordDaily.gachaTreasureCnt += count;
                    break;
                default:
                    throw Refuse("no such gacha: " + kind);
            }

            nGachaReturn ret = new nGachaReturn();
            ret.result = Grant(slot, Merge(rolls));
            ret.playCurrency = p.playCurrency;
            ret.gachaLv = kind == "weapon" ? u.gachaWeaponLv : kind == "armor" ? u.gachaArmorLv : kind == "acc" ? u.gachaAccLv : 0;
            ret.gachaExp = kind == "weapon" ? u.gachaWeaponExp : kind == "armor" ? u.gachaArmorExp : kind == "acc" ? u.gachaAccExp : 0;
            return ret;
        }

        private static nReward RollGear(Random rng, nSystemData s, int[] types, dGachaLevel[] levels, int lv, int[] grades)
        {
            dGachaLevel level = levels[Math.Max(0, Math.Min(levels.Length - 1, lv - 1))];
            int rarity = Weighted(rng, level.rates) + 1;
            int grade = Weighted(rng, grades) + 1;
            int itype = types[rng.Next(types.Length)];
            return AccountState.Reward(itype, PickGear(rng, GearTable(s, itype), rarity, grade).id, 1);
        }

        private static void GachaExp(dGachaLevel[] levels, int count, ref int lv, ref int exp)
        {
            exp += count;
            while (lv < levels.Length && exp >= levels[lv - 1].exp)
            {
                exp -= levels[lv - 1].exp;
                lv++;
            }
        }

        /// <summary>
        /// The gear of that rarity and grade; else one of that rarity; else any.
        /// </summary>
        private static dGear PickGear(Random rng, dGear[] table, int rarity, int grade)
        {
            dGear[] pick = Array.FindAll(table, g => g.rarity == rarity && g.grade == grade);
            if (pick.Length == 0) pick = Array.FindAll(table, g => g.rarity == rarity);
            if (pick.Length == 0) pick = table;
            return pick[rng.Next(pick.Length)];
        }

        private static dGear[] GearTable(nSystemData s, int itype)
        {
            switch (itype)
            {
                case eRewardType.PRO_TYPE_CAPE: return s.sysGearCape;
                case eRewardType.PRO_TYPE_HAT: return s.sysGearHat;
                case eRewardType.PRO_TYPE_SHOES: return s.sysGearShoes;
                case eRewardType.PRO_TYPE_EARRING: return s.sysGearEarring;
                case eRewardType.PRO_TYPE_NECKLACE: return s.sysGearNecklace;
                case eRewardType.PRO_TYPE_RING: return s.sysGearRing;
            }
            return s.sysGearWeapon;
        }

        /// <summary>
        /// An index drawn with the given weights.
        /// </summary>
        private static int Weighted(Random rng, int[] weights)
        {
            long total = 0;
            foreach (int w in weights) total += Math.Max(0, w);
            if (total <= 0) return 0;
            long roll = (long)(rng.NextDouble() * total);
            for (int i = 0; i < weights.Length; i++)
            {
                roll -= Math.Max(0, weights[i]);
                if (roll < 0) return i;
            }
            return weights.Length - 1;
        }

        /// <summary>
        /// Rewards of the same type and id added together.
        /// </summary>
        private static List<nReward> Merge(List<nReward> rewards)
        {
            List<nReward> ret = new List<nReward>();
            foreach (nReward r in rewards)
            {
                nReward same = ret.Find(x => x.rewardType == r.rewardType && x.rewardId == r.rewardId);
                if (same != null) same.rewardCount += r.rewardCount;
                else ret.Add(AccountState.Reward(r.rewardType, r.rewardId, r.rewardCount));
            }
            return ret;
        }
    }
}
