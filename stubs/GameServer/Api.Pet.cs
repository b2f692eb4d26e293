// Stand-in for the game server's pet and skill growth: pet enhance, awaken and spirit compose; skill enhance and awaken.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        // The prices the client's PetMgr and SkillMgr show: pudding (currency 16) per pet enhance and
        // skill stones (17) per skill enhance, times rarity and level; the pet's spirits per pet awaken
        // and awaken skill stones (18) per skill awaken, times the awaken.
        private const int PetEnhancePudding = 10;
        private const int PetAwakenSpirits = 10;
        private const int SkillEnhanceStones = 1;
        private const int SkillAwakenStones = 5;

        /// <summary>
        /// Awaken a (1-based) as a row of the awaken table, clamped as the client's GetPetMaxLv and
        /// GetSkillMaxLv clamp it.
        /// </summary>
        private static dAwaken AwakenStep(dAwaken[] table, int awaken)
        {
            return table[Math.Max(0, Math.Min(table.Length - 1, awaken - 1))];
        }

        private static nIdLvInfo OwnedPet(AccountState state, Slot slot, int sid, out dPet info)
        {
            info = Array.Find(state.System.sysPet, x => x.id == sid);
            nIdLvInfo row = Array.Find(slot.Play.playPet, x => x.sid == sid);
            if (info == null || row == null) throw Refuse("no such pet: " + sid);
            if (!row.have) throw Refuse("pet not owned: " + sid);
            return row;
        }

        /// <summary>
        /// One level (lv is the level after), up to the cap of the pet's awaken.
        /// </summary>
        private static nPetReturn PetEnhance(AccountState state, Slot slot, nIdLv req)
        {
            nIdLvInfo row = OwnedPet(state, slot, req.sid, out dPet info);
            if (req.lv != row.lv + 1) throw Refuse("bad level: " + req.lv);
            if (req.lv > AwakenStep(state.System.sysPetAwaken, row.awaken).maxLv) throw Refuse("pet at max level");
            Pay(slot.Play.playCurrency, 16, PetEnhancePudding * info.rarity * row.lv);
            row.lv = req.lv;
            return PetReturn(slot, new nGoods[0], row);
        }

        /// <summary>
        /// The next awaken (lv is the awaken after) for the pet's own spirits.
        /// </summary>
        private static nPetReturn PetAwaken(AccountState state, Slot slot, nIdLv req)
        {
            nIdLvInfo row = OwnedPet(state, slot, req.sid, out dPet info);
            if (req.lv != row.awaken + 1) throw Refuse("bad awaken: " + req.lv);
            if (req.lv > info.maxAwaken || req.lv > state.System.sysPetAwaken.Length) throw Refuse("pet at max awaken");
            int price = PetAwakenSpirits * row.awaken;
            if (row.cnt < price) throw Refuse("not enough spirits");
            row.cnt -= price;
            row.awaken = req.lv;
            return PetReturn(slot, new nGoods[0], row);
        }

        private static nPetReturn PetCompose(AccountState state, Slot slot, nIdCnt req)
        {
            return PetCompose(state, slot, new nIdCnts(new[] { req.sid }, new[] { req.cnt }));
        }

        /// <summary>
        /// cnt[i] composes of pet sid[i]'s spirits: each takes petSpiritComposePrice of them and gives
        /// one spirit of a pet of the next rarity. All is checked before anything changes.
        /// </summary>
        private static nPetReturn PetCompose(AccountState state, Slot slot, nIdCnts req)
        {
            nSystemData s = state.System;
            int price = s.constData.petSpiritComposePrice;
            if (req.sid == null || req.cnt == null || req.sid.Length == 0 || req.sid.Length != req.cnt.Length) throw Refuse("nothing to compose");
            Dictionary<int, int> used = new Dictionary<int, int>();
            for (int i = 0; i < req.sid.Length; i++)
            {
                int sid = req.sid[i];
                dPet info = Array.Find(s.sysPet, x => x.id == sid);
                nIdLvInfo row = Array.Find(slot.Play.playPet, x => x.sid == sid);
                if (info == null || row == null) throw Refuse("no such pet: " + sid);
                if (req.cnt[i] <= 0) throw Refuse("bad compose count");
                if (!Array.Exists(s.sysPet, x => x.rarity == info.rarity + 1)) throw Refuse("no rarity above pet " + sid);
                used[sid] = (used.ContainsKey(sid) ? used[sid] : 0) + req.cnt[i] * price;
                if (row.cnt < used[sid]) throw Refuse("not enough spirits");
            }

            List<nIdLvInfo> rows = new List<nIdLvInfo>();
            List<nReward> made = new List<nReward>();
            for (int i = 0; i < req.sid.Length; i++)
            {
                int sid = req.sid[i];
                dPet info = Array.Find(s.sysPet, x => x.id == sid);
                nIdLvInfo row = Array.Find(slot.Play.playPet, x => x.sid == sid);
                row.cnt -= req.cnt[i] * price;
                if (!rows.Contains(row)) rows.Add(row);
                dPet[] next = Array.FindAll(s.sysPet, x => x.rarity == info.rarity + 1);
                for (int n = 0; n < req.cnt[i]; n++)
                    made.Add(AccountState.Reward(eRewardType.PRO_TYPE_PET_PIECE, next[state.Rng.Next(next.Length)].id, 1));
            }
            nGoods[] result = Grant(slot, Merge(made));
            foreach (nGoods g in result)
            {
                nIdLvInfo row = Array.Find(slot.Play.playPet, x => x.sid == g.propertyId);
                if (!rows.Contains(row)) rows.Add(row);
            }
            return PetReturn(slot, result, rows.ToArray());
        }

        private static nPetReturn PetReturn(Slot slot, nGoods[] result, params nIdLvInfo[] rows)
        {
            nPetReturn ret = new nPetReturn();
            ret.result = result;
            ret.playCurrency = slot.Play.playCurrency;
            ret.playPet = rows;
            return ret;
        }

        /// <summary>
        /// One level of a learned skill (lv is the level after), up to its cap: a passive's maxLv, an
        /// active's awaken step.
        /// </summary>
        private static nSkillReturn SkillEnhance(AccountState state, Slot slot, nIdLv req, bool bactive)
        {
            nSystemData s = state.System;
            nIdLvInfo row = Array.Find(bactive ? slot.Play.playCharSkillActive : slot.Play.playCharSkillPassive, x => x.sid == req.sid);
            dSkillActive active = Array.Find(s.sysCharSkillActive, x => x.id == req.sid);
            dSkillPassive passive = Array.Find(s.sysCharSkillPassive, x => x.id == req.sid);
            if (row == null || (bactive ? active == null : passive == null)) throw Refuse("no such skill: " + req.sid);
            if (!row.have || row.lv <= 0) throw Refuse("skill not learned: " + req.sid);
            if (req.lv != row.lv + 1) throw Refuse("bad level: " + req.lv);
            if (req.lv > (bactive ? AwakenStep(s.sysCharSkillAwaken, row.awaken).maxLv : passive.maxLv)) throw Refuse("skill at max level");
            Pay(slot.Play.playCurrency, 17, SkillEnhanceStones * (bactive ? active.rarity : passive.rarity) * row.lv);
            row.lv = req.lv;
            return SkillReturn(slot, row);
        }

        /// <summary>
        /// The next awaken of an active skill (lv is the awaken after) for awaken skill stones, once the
        /// hat, cape and shoes of the skill's rarity and of grade awaken+1 are owned (where such gear exists).
        /// </summary>
        private static nSkillReturn SkillAwaken(AccountState state, Slot slot, nIdLv req)
        {
            nSystemData s = state.System;
            nPlayData p = slot.Play;
            nIdLvInfo row = Array.Find(p.playCharSkillActive, x => x.sid == req.sid);
            dSkillActive info = Array.Find(s.sysCharSkillActive, x => x.id == req.sid);
            if (row == null || info == null) throw Refuse("no such skill: " + req.sid);
            if (!row.have || row.lv <= 0) throw Refuse("skill not learned: " + req.sid);
            if (req.lv != row.awaken + 1 || req.lv > s.sysCharSkillAwaken.Length) throw Refuse("bad awaken: " + req.lv);
            foreach (var (table, rows) in new[] { (s.sysGearHat, p.playGearHat), (s.sysGearCape, p.playGearCape), (s.sysGearShoes, p.playGearShoes) })
            {
                dGear need = Array.Find(table, x => x.rarity == info.rarity && x.grade == row.awaken + 1);
                if (need != null && !Array.Exists(rows, x => x.sid == need.id && x.have)) throw Refuse("gear needed: " + need.id);
            }
            Pay(p.playCurrency, 18, SkillAwakenStones * row.awaken);
            row.awaken = req.lv;
            return SkillReturn(slot, row);
        }

        private static nSkillReturn SkillReturn(Slot slot, nIdLvInfo row)
        {
            nSkillReturn ret = new nSkillReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playCharSkill = row;
            return ret;
        }
    }
}
