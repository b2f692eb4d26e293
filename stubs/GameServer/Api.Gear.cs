// Stand-in for the game server's gear endpoints: enhance, awaken, compose and compose all of the bag's gear, and the extra-option rerolls of gear, pets and guardians.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        // The gear types by the path segment of gear/{action}/{type} (UrlApi.BagWeapon…BagRing).
        private static readonly string[] GearPaths = { "weapon", "cape", "hat", "shoes", "earring", "necklace", "ring" };
        private static readonly int[] GearTypes =
        {
            eRewardType.PRO_TYPE_WEAPON, eRewardType.PRO_TYPE_CAPE, eRewardType.PRO_TYPE_HAT, eRewardType.PRO_TYPE_SHOES,
            eRewardType.PRO_TYPE_EARRING, eRewardType.PRO_TYPE_NECKLACE, eRewardType.PRO_TYPE_RING,
        };

        /// <summary>
        /// gear/enhance/{type}, gear/awaken/{type}, gear/compose/{type}, gear/compose/{type}all and
        /// gear/extra/{type}.
        /// </summary>
        private static object Gear(AccountState state, Slot slot, string action, string kind, string body)
        {
            bool ball = action == "compose" && kind.EndsWith("all");
            int index = Array.IndexOf(GearPaths, ball ? kind.Substring(0, kind.Length - 3) : kind);
            if (index < 0) throw Refuse("no such gear type: " + kind);
            int itype = GearTypes[index];
            nIdLvInfo[] rows = GearRows(slot.Play, itype);
            dGear[] table = GearTable(state.System, itype);
            switch (action)
            {
                case "enhance": return GearEnhance(state, slot, rows, table, Read<nIdCnt>(body));
                case "awaken": return GearAwaken(slot, rows, table, Read<nIdCnt>(body));
                case "compose": return ball ? GearComposeAll(state, slot, itype, rows, table) : GearCompose(state, slot, itype, rows, table, Read<nIdCnt>(body));
                case "extra": return GearExtra(state, slot, rows, table, Read<nIdExtras>(body));
            }
            throw Refuse("no such gear action: " + action);
        }

        private static nIdLvInfo[] GearRows(nPlayData p, int itype)
        {
            switch (itype)
            {
                case eRewardType.PRO_TYPE_WEAPON: return p.playGearWeapon;
                case eRewardType.PRO_TYPE_CAPE: return p.playGearCape;
                case eRewardType.PRO_TYPE_HAT: return p.playGearHat;
                case eRewardType.PRO_TYPE_SHOES: return p.playGearShoes;
                case eRewardType.PRO_TYPE_EARRING: return p.playGearEarring;
                case eRewardType.PRO_TYPE_NECKLACE: return p.playGearNecklace;
                case eRewardType.PRO_TYPE_RING: return p.playGearRing;
            }
            return null;
        }

        /// <summary>
        /// The owned gear row of that id and its table row.
        /// </summary>
        private static nIdLvInfo OwnedGear(nIdLvInfo[] rows, dGear[] table, int sid, out dGear info)
        {
            nIdLvInfo row = Array.Find(rows, x => x.sid == sid);
            info = Array.Find(table, x => x.id == sid);
            if (row == null || info == null) throw Refuse("no such gear: " + sid);
            if (!row.have) throw Refuse("gear not owned: " + sid);
            return row;
        }

        private static nGearReturn GearAnswer(Slot slot, nGoods[] result, IEnumerable<nIdLvInfo> rows)
        {
            nGearReturn ret = new nGearReturn();
            ret.result = result;
            ret.playCurrency = slot.Play.playCurrency;
            ret.playGear = new List<nIdLvInfo>(rows).ToArray();
            return ret;
        }

        /// <summary>
        /// cnt levels up to the cap of the gear's awaken (sysGearAwaken); level N to N + 1 takes N
        /// enhance stones (as the bag screen asks).
        /// </summary>
        private static nGearReturn GearEnhance(AccountState state, Slot slot, nIdLvInfo[] rows, dGear[] table, nIdCnt req)
        {
            dGear info;
            nIdLvInfo row = OwnedGear(rows, table, req.sid, out info);
            dAwaken[] awakens = state.System.sysGearAwaken;
            int cap = awakens[Math.Max(0, Math.Min(awakens.Length - 1, row.awaken - 1))].maxLv;
            if (req.cnt <= 0) throw Refuse("bad count");
            if (row.lv + req.cnt > cap) throw Refuse("gear at its level cap");
            int cost = 0;
            for (int lv = row.lv; lv < row.lv + req.cnt; lv++) cost += Math.Max(1, lv);
            Pay(slot.Play.playCurrency, 13, cost);
            row.lv += req.cnt;
            return GearAnswer(slot, new nGoods[0], new[] { row });
        }

        /// <summary>
        /// One awaken step for one spare copy of the gear and of the gears one and two grades below
        /// (as DataHandler.GetGearAwakenNeeds), and as many awaken stones as the awaken it has.
        /// </summary>
        private static nGearReturn GearAwaken(Slot slot, nIdLvInfo[] rows, dGear[] table, nIdCnt req)
        {
            dGear info;
            nIdLvInfo row = OwnedGear(rows, table, req.sid, out info);
            if (row.awaken >= info.maxAwaken) throw Refuse("gear fully awakened");
            List<nIdLvInfo> needs = new List<nIdLvInfo> { row };
            foreach (int down in new[] { 1, 2 })
            {
                int rarity = info.rarity, grade = info.grade - down;
                if (grade <= 0) { rarity--; grade += 4; }
                dGear need = Array.Find(table, x => x.rarity == rarity && x.grade == grade);
                if (need != null) needs.Add(Array.Find(rows, x => x.sid == need.id));
            }
            if (needs.Exists(x => x == null || x.cnt < 1)) throw Refuse("not enough gear to awaken");
            Pay(slot.Play.playCurrency, 14, Math.Max(1, row.awaken));
            foreach (nIdLvInfo n in needs) n.cnt--;
            row.awaken++;
            return GearAnswer(slot, new nGoods[0], needs);
        }

        /// <summary>
        /// The gear composing this one makes: the next grade, or grade 1 of the next rarity.
        /// </summary>
        private static dGear ComposeTo(AccountState state, dGear[] table, dGear info)
        {
            if (info.grade < state.System.constData.gradeMax) return Array.Find(table, x => x.rarity == info.rarity && x.grade == info.grade + 1);
            return Array.Find(table, x => x.rarity == info.rarity + 1 && x.grade == 1);
        }

        /// <summary>
        /// Makes cnt of the next gear from cnt * gearComposePrice spare copies.
        /// </summary>
        private static nGearReturn GearCompose(AccountState state, Slot slot, int itype, nIdLvInfo[] rows, dGear[] table, nIdCnt req)
        {
            dGear info;
            nIdLvInfo row = OwnedGear(rows, table, req.sid, out info);
            dGear to = ComposeTo(state, table, info);
            int price = state.System.constData.gearComposePrice;
            if (to == null) throw Refuse("the last gear does not compose");
            if (req.cnt <= 0 || row.cnt < req.cnt * price) throw Refuse("not enough gear to compose");
            row.cnt -= req.cnt * price;
            nGoods made = Grant(slot, itype, to.id, req.cnt);
            return GearAnswer(slot, new[] { made }, new[] { row, Array.Find(rows, x => x.sid == to.id) });
        }

        /// <summary>
        /// Composes every gear of the type with gearComposePrice spare copies, lowest rarity and
        /// grade first, so what one compose makes can compose further.
        /// </summary>
        private static nGearReturn GearComposeAll(AccountState state, Slot slot, int itype, nIdLvInfo[] rows, dGear[] table)
        {
            int price = state.System.constData.gearComposePrice;
            List<dGear> order = new List<dGear>(table);
            order.Sort((a, b) => a.rarity != b.rarity ? a.rarity.CompareTo(b.rarity) : a.grade.CompareTo(b.grade));
            List<nReward> made = new List<nReward>();
            List<nIdLvInfo> changed = new List<nIdLvInfo>();
            foreach (dGear info in order)
            {
                nIdLvInfo row = Array.Find(rows, x => x.sid == info.id);
                dGear to = ComposeTo(state, table, info);
                if (row == null || !row.have || to == null || row.cnt < price) continue;
                int n = row.cnt / price;
                row.cnt -= n * price;
                Grant(slot, itype, to.id, n);
                made.Add(AccountState.Reward(itype, to.id, n));
                foreach (nIdLvInfo r in new[] { row, Array.Find(rows, x => x.sid == to.id) })
                    if (!changed.Contains(r)) changed.Add(r);
            }
            if (made.Count == 0) throw Refuse("nothing to compose");
            List<nGoods> result = new List<nGoods>();
            foreach (nReward r in Merge(made)) result.Add(new nGoods(r.rewardType, r.rewardId, r.rewardCount));
            return GearAnswer(slot, result.ToArray(), changed);
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // extra options

        /// <summary>
        /// Checks a reroll against the lines kept (old): only the first iopen lines may change, and
        /// only those the request marks; each open line kept adds iprice change stones to the iprice
        /// of the reroll. Takes the stones and returns the new lines.
        /// </summary>
        private static int[] RerollExtras(AccountState state, Slot slot, int[] old, nIdExtras req, int iopen, int iprice)
        {
            if (old == null || req.extras == null || req.changes == null || req.extras.Length != old.Length) throw Refuse("bad extra lines");
            int kept = 0;
            for (int i = 0; i < old.Length; i++)
            {
                bool change = i < iopen && i < req.changes.Length && req.changes[i];
                if (!change)
                {
                    if (req.extras[i] != old[i]) throw Refuse("extra line " + i + " may not change");
                    if (i < iopen) kept++;
                }
                else if (!Array.Exists(state.System.sysExtra, x => x.id == req.extras[i])) throw Refuse("no such extra option: " + req.extras[i]);
            }
            if (kept >= iopen) throw Refuse("no extra line to change");
            Pay(slot.Play.playCurrency, 15, iprice * (1 + kept));
            return (int[])req.extras.Clone();
        }

        private static nExtraReturn ExtraAnswer(Slot slot, int sid, int[] extras)
        {
            nExtraReturn ret = new nExtraReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.sid = sid;
            ret.extras = extras;
            return ret;
        }

        /// <summary>
        /// Gear lines open from awaken 2 on, one per awaken step.
        /// </summary>
        private static nExtraReturn GearExtra(AccountState state, Slot slot, nIdLvInfo[] rows, dGear[] table, nIdExtras req)
        {
            dGear info;
            nIdLvInfo row = OwnedGear(rows, table, req.sid, out info);
            row.extras = RerollExtras(state, slot, row.extras, req, row.awaken - 1, state.System.constData.gearExtraChangeStonePrice);
            return ExtraAnswer(slot, row.sid, row.extras);
        }

        /// <summary>
        /// Pet lines open as gear lines do.
        /// </summary>
        private static nExtraReturn PetExtra(AccountState state, Slot slot, nIdExtras req)
        {
            nIdLvInfo row = Array.Find(slot.Play.playPet, x => x.sid == req.sid);
            if (row == null || !row.have) throw Refuse("pet not owned: " + req.sid);
            row.extras = RerollExtras(state, slot, row.extras, req, row.awaken - 1, state.System.constData.petExtraChangeStonePrice);
            return ExtraAnswer(slot, row.sid, row.extras);
        }

        /// <summary>
        /// A guardian has one open line per level.
        /// </summary>
        private static nExtraReturn GuardianExtra(AccountState state, Slot slot, nIdExtras req)
        {
            cPlayGuardian g = Array.Find(slot.Play.playGuardian, x => x.guardianType == req.sid);
            if (g == null) throw Refuse("no such guardian: " + req.sid);
            g.extras = RerollExtras(state, slot, g.extras, req, g.lv, state.System.constData.guardianExtraChangeStonePrice);
            return ExtraAnswer(slot, g.guardianType, g.extras);
        }
    }
}
