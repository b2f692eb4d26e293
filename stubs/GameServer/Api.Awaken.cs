// Stand-in for the game server's awakening, level-point reset and guardian growth endpoints.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// Opens awaken slots up to req.awaken: one slot for each awaken dungeon level cleared
        /// (playDgAwaken.lv is the next level to clear). The preset in use and the line locks
        /// come with it.
        /// </summary>
        private static nAwakenReturn AwakenOpen(Slot slot, cAwakenData req)
        {
            cAwakenData cur = slot.Play.playAwaken;
            if (req.awaken <= cur.awaken || req.awaken > cAwakenData.SlotCount) throw Refuse("no awaken slot to open: " + req.awaken);
            if (req.awaken > slot.Play.playDgAwaken.lv - 1) throw Refuse("awaken dungeon level " + req.awaken + " not cleared");
            cur.awaken = req.awaken;
            AwakenKeepChoice(cur, req);
            return AwakenAnswer(slot);
        }

        /// <summary>
        /// A reroll of the preset in use, rolled by the client: the lines of open slots whose lock
        /// is off (or that are empty) take new extra abilities, the rest stay. It costs
        /// awakenChangeStonePrice change stones, and awakenChangeStoneInc more per locked line. With
        /// every open line locked it is refused.
        /// </summary>
        private static nAwakenReturn AwakenChange(AccountState state, Slot slot, cAwakenData req)
        {
            cAwakenData cur = slot.Play.playAwaken;
            if (cur.awaken <= 0) throw Refuse("no awaken slot open");
            int p = req.usePreset;
            int[] have = cur.extras[p];
            int[] want = req.extras[p];
            int ilocked = 0;
            for (int i = 0; i < cAwakenData.SlotCount; i++)
            {
                bool bopen = i < cur.awaken;
                bool blocked = bopen && have[i] >= 0 && !req.awakenUnlock[p][i];
                if (blocked) ilocked++;
                if (!bopen || blocked)
                {
                    if (want[i] != have[i]) throw Refuse("awaken line " + (i + 1) + " may not change");
                }
                else if (!Array.Exists(state.System.sysExtra, x => x.id == want[i])) throw Refuse("no such extra ability: " + want[i]);
            }
            if (ilocked >= cur.awaken) throw Refuse("no awaken line to change");
            dConst c = state.System.constData;
            int cost = c.awakenChangeStonePrice + c.awakenChangeStoneInc * ilocked;
            if (slot.Play.playCurrency.changeStone < cost) throw Refuse("not enough change stones");
            slot.Play.playCurrency.changeStone -= cost;
            cur.extras[p] = want;
            AwakenKeepChoice(cur, req);
            return AwakenAnswer(slot);
        }

        private static void AwakenKeepChoice(cAwakenData cur, cAwakenData req)
        {
            cur.usePreset = req.usePreset;
            cur.awakenUnlock = req.awakenUnlock;
        }

        private static nAwakenReturn AwakenAnswer(Slot slot)
        {
            nAwakenReturn ret = new nAwakenReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playAwaken = slot.Play.playAwaken;
            return ret;
        }

        /// <summary>
        /// Every level-point stat back to level 1, each level above it given back as a point, for
        /// lvPointResetPrice dia.
        /// </summary>
        private static nPointResetReturn PointReset(AccountState state, Slot slot)
        {
            nIdLv[] rows = slot.Play.playCharEnhancePoint;
            int points = 0;
            foreach (nIdLv row in rows) points += Math.Max(0, row.lv - 1);
            if (points == 0) throw Refuse("no level points to reset");
            PayDia(slot.Play.playCurrency, state.System.constData.lvPointResetPrice);
            foreach (nIdLv row in rows) row.lv = 1;
            slot.Play.playCurrency.point += points;

            nPointResetReturn ret = new nPointResetReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playCharEnhancePoint = rows;
            return ret;
        }

        /// <summary>
        /// Feeds spare gear (ids 25-28, one grade each) to a guardian: each piece gives the exp of
        /// its grade (accessories, types 221 and up, their own), up to the max exp of the
        /// guardian's level.
        /// </summary>
        private static nGuardianGrowReturn GuardianGrowth(AccountState state, Slot slot, nGuardianGrowPost req)
        {
            cPlayGuardian guardian = Array.Find(slot.Play.playGuardian, x => x.guardianType == req.guardianType);
            dSysGuardian sys = Array.Find(state.System.sysGuardian, x => x.guardianType == req.guardianType);
            if (guardian == null || sys == null) throw Refuse("no such guardian: " + req.guardianType);
            if (req.gearIds == null || req.gearTypes == null || req.gearIds.Length == 0 || req.gearIds.Length != req.gearTypes.Length) throw Refuse("no gear chosen");

            dConst c = state.System.constData;
            int[] equipExps = { c.firstGradeEquipExp, c.secondGradeEquipExp, c.thirdGradeEquipExp, c.fourthGradeEquipExp };
            int[] accExps = { c.firstGradeAccExp, c.secondGradeAccExp, c.thirdGradeAccExp, c.fourthGradeAccExp };
            Dictionary<nIdLvInfo, int> pieces = new Dictionary<nIdLvInfo, int>();
            int exp = 0;
            for (int i = 0; i < req.gearIds.Length; i++)
            {
                int grade = req.gearIds[i] - 25;
                nIdLvInfo[] gears = GearRows(slot.Play, req.gearTypes[i]);
                nIdLvInfo row = gears == null ? null : Array.Find(gears, x => x.sid == req.gearIds[i]);
                if (row == null || grade < 0 || grade > 3) throw Refuse("not a growth material: " + req.gearTypes[i] + "/" + req.gearIds[i]);
                pieces[row] = pieces.TryGetValue(row, out int n) ? n + 1 : 1;
                exp += req.gearTypes[i] >= eRewardType.PRO_TYPE_EARRING ? accExps[grade] : equipExps[grade];
            }
            foreach (var piece in pieces)
                if (piece.Key.cnt < piece.Value) throw Refuse("not enough spare gear " + piece.Key.sid);
            foreach (var piece in pieces) piece.Key.cnt -= piece.Value;

            int maxExp = sys.levels[Math.Max(0, Math.Min(guardian.lv, sys.levels.Length) - 1)].maxExp;
            guardian.exp = Math.Min(guardian.exp + exp, maxExp);

            nGuardianGrowReturn ret = new nGuardianGrowReturn();
            ret.playGuardian = guardian;
            return ret;
        }
    }
}
