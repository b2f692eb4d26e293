// Stand-in for the game server's growth endpoints: character enhance, treasure enhance and sale, relic enhance.
using System;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// The client enhances while the button is held and posts the result: the stat's level
        /// becomes aftLv. Gold is the client's; level points (useGoods of char/enhance/point) are
        /// taken from the server's count as far as it goes, since the client earns them.
        /// </summary>
        private static nCharEnhanceGoldReturn CharEnhance(Slot slot, nIdEnhance req, nIdLv[] rows)
        {
            nIdLv row = Array.Find(rows, x => x.sid == req.sid);
            if (row == null) throw Refuse("no such stat: " + req.sid);
            if (req.aftLv < 0) throw Refuse("bad level");
            if (rows == slot.Play.playCharEnhancePoint)
                slot.Play.playCurrency.point = Math.Max(0, slot.Play.playCurrency.point - Math.Max(0, req.useGoods));
            row.lv = req.aftLv;

            nCharEnhanceGoldReturn ret = new nCharEnhanceGoldReturn();
            ret.playCharEnhanceGold = row;
            return ret;
        }

        /// <summary>
        /// Each try spends one spare copy (useGoods) of the treasure; its level becomes aftLv.
        /// </summary>
        private static nTreasureEnhanceReturn TreasureEnhance(AccountState state, Slot slot, nIdEnhance req)
        {
            nIdLvInfo row = Array.Find(slot.Play.playGearTreasure, x => x.sid == req.sid);
            dTreasure info = Array.Find(state.System.sysGearTreasure, x => x.id == req.sid);
            if (row == null || info == null) throw Refuse("no such treasure: " + req.sid);
            if (!row.have) throw Refuse("treasure not owned: " + req.sid);
            if (req.useGoods < 0 || row.cnt < req.useGoods) throw Refuse("not enough treasure copies");
            row.cnt -= req.useGoods;
            row.lv = Math.Max(row.lv, Math.Min(req.aftLv, info.maxLv));

            nTreasureEnhanceReturn ret = new nTreasureEnhanceReturn();
            ret.playGearTreasure = row;
            return ret;
        }

        /// <summary>
        /// Sells every spare copy of the treasure for gearTreasureSellPrice dia each.
        /// </summary>
        private static nTreasureSellReturn TreasureSell(AccountState state, Slot slot, nIdCnt req)
        {
            nIdLvInfo row = Array.Find(slot.Play.playGearTreasure, x => x.sid == req.sid);
            if (row == null) throw Refuse("no such treasure: " + req.sid);
            if (row.cnt <= 0) throw Refuse("no treasure copies to sell");
            int dia = row.cnt * state.System.constData.gearTreasureSellPrice;
            row.cnt = 0;
            slot.Play.playCurrency.diaFree += dia;

            nTreasureSellReturn ret = new nTreasureSellReturn();
            ret.result = new nGoods[] { new nGoods(eRewardType.PRO_TYPE_POINT, eRewardType.POINT_ID_DIA, dia) };
            ret.playCurrency = slot.Play.playCurrency;
            ret.playGearTreasure = row;
            return ret;
        }

        /// <summary>
        /// Enhances the next part of a relic for its price in relic currency (condMight): the four
        /// assist parts in turn, then the ancient part, whose roll the client made (isUpgrade);
        /// a success there starts the turn over at the first assist part, a failure stays on it.
        /// </summary>
        private static nMaskEnhanceReturn RelicEnhance(AccountState state, Slot slot, nMaskEnhancePost req)
        {
            cPlayRelic relic = Array.Find(slot.Play.playRelic, x => x.relicType == req.relicType);
            dSysRelic[] parts = Array.FindAll(state.System.sysRelic, x => x.relicType == req.relicType);
            if (relic == null || parts.Length < 5) throw Refuse("no such relic: " + req.relicType);
            int next = Math.Max(1, Math.Min(5, relic.nextRelic));
            int[] lvs = { relic.assistLv1, relic.assistLv2, relic.assistLv3, relic.assistLv4, relic.ancientLv };
            dSysRelic part = parts[next - 1];
            if (lvs[next - 1] >= part.maxLv) throw Refuse("relic part at max level");
            int price = part.buyingCnt + part.buyingCntInc * lvs[next - 1];
            if (slot.Play.playCurrency.condMight < price) throw Refuse("not enough relic currency");
            slot.Play.playCurrency.condMight -= price;

            switch (next)
            {
                case 1: relic.assistLv1++; break;
                case 2: relic.assistLv2++; break;
                case 3: relic.assistLv3++; break;
                case 4: relic.assistLv4++; break;
                case 5: if (req.isUpgrade) relic.ancientLv++; break;
            }
            relic.nextRelic = next < 5 ? next + 1 : (req.isUpgrade ? 1 : 5);

            nMaskEnhanceReturn ret = new nMaskEnhanceReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playRelic = relic;
            return ret;
        }
    }
}
