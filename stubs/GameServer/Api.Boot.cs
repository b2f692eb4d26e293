// Stand-in for the game server's boot, account, user, mail, coupon, notice and test endpoints.
using System;
using System.Collections.Generic;
using TorbeLor;
using ZenlaVia;

namespace GameServer
{
    public static partial class Api
    {
        private static nMasterData MasterLogin(AccountState state, nToken token)
        {
            List<int> servers = new List<int>(state.Slots.Keys);
            servers.Sort();
            nMasterData ret = new nMasterData();
            ret.master = new cMasterData();
            ret.master.masterCode = state.Seed.masterCode ?? "";
            ret.user = new cPlayData[servers.Count];
            for (int i = 0; i < servers.Count; i++) ret.user[i] = state.Slots[servers[i]].Play.playUser;
            return ret;
        }

        /// <summary>
        /// Logs into a server; a server without a character gets a new one.
        /// </summary>
        private static nIdLv Login(AccountState state, nToken token)
        {
            int server = token.server > 0 ? token.server : state.CurrentServer;
            state.CurrentServer = server;
            Slot slot = state.GetSlot(server);
            nIdLv ret = new nIdLv(server);
            ret.lv = slot.Play.playUser.playerLv;
            return ret;
        }

        private static nPlayData GamePlay(Slot slot)
        {
            slot.Play.mailCount = slot.Mails.Count;
            return slot.Play;
        }

        private static dNoticeDatas Notice(AccountState state)
        {
            dNoticeDatas ret = new dNoticeDatas();
            ret.sysNotice = state.Notices();
            return ret;
        }

        private static nIdLvInfo RemoveData(AccountState state, nToken token)
        {
            state.Slots.Remove(token.server > 0 ? token.server : state.CurrentServer);
            return Empty();
        }

        private static nIdLvInfo RemoveAccount(AccountState state, nToken token)
        {
            state.Slots.Clear();
            return Empty();
        }

        private static nIdLvInfo Empty()
        {
            nIdLvInfo ret = new nIdLvInfo();
            ret.extras = new int[0];
            return ret;
        }

        /// <summary>
        /// The event items the client collected; a save sent before the client saw a spend (the
        /// roulette and raise send one beside their request) does not bring the spent items back.
        /// </summary>
        private static void SaveItems(cEventItem play, cEventItem data)
        {
            if (data != null && data.itemUsed == play.itemUsed) play.item = data.item;
        }

        /// <summary>
        /// The client is authoritative for its player row (level, exp, stage, presets; not the summon
        /// levels), gold, boxes, records and the event items it collected; the rest of the currency
        /// stays the server's.
        /// </summary>
        private static nSaveReturn Save(Slot slot, nSaveData data)
        {
            nPlayData p = slot.Play;
            if (data.playUser != null)
            {
                cPlayData u = p.playUser;
                p.playCurrency.point += Math.Max(0, data.playUser.playerLv - u.playerLv);     // a level point for each level gained (DataHandler.AddLvPoint)
                data.playUser.server = u.server;
                data.playUser.adRemove |= u.adRemove;
                // Summon levels are rolled here (gacha/*) and their rewards claimed here (gacha/reward/*).
                data.playUser.gachaWeaponLv = u.gachaWeaponLv; data.playUser.gachaWeaponExp = u.gachaWeaponExp;
                data.playUser.gachaArmorLv = u.gachaArmorLv; data.playUser.gachaArmorExp = u.gachaArmorExp;
                data.playUser.gachaAccLv = u.gachaAccLv; data.playUser.gachaAccExp = u.gachaAccExp;
                data.playUser.gachaWeaponReward = u.gachaWeaponReward; data.playUser.gachaArmorReward = u.gachaArmorReward; data.playUser.gachaAccReward = u.gachaAccReward;
                if (data.playUser.skillPresets == null) data.playUser.skillPresets = u.skillPresets;
                if (data.playUser.petPresets == null) data.playUser.petPresets = u.petPresets;
                p.playUser = data.playUser;
            }
            if (data.playCurrency != null)
            {
                p.playCurrency.gold = data.playCurrency.gold;
                p.playCurrency.goldUsed = data.playCurrency.goldUsed;
                p.playCurrency.lastTime = data.playCurrency.lastTime;
            }
            if (data.playBox != null) p.playBox = data.playBox;
            if (data.playRecordTotal != null) p.playRecordTotal = data.playRecordTotal;
            if (data.playRecordDaily != null) p.playRecordDaily = data.playRecordDaily;
            SaveItems(p.playEventRoulette, data.playEventRoulette);
            SaveItems(p.playEventRaise, data.playEventRaise);
            SaveItems(p.playEventTrade, data.playEventTrade);

            nSaveReturn ret = new nSaveReturn();
            ret.mailCount = slot.Mails.Count;
            return ret;
        }

        private static nStageReturn Stage(Slot slot, nStageRequest req)
        {
            cPlayData u = slot.Play.playUser;
            if (req.isClear)
            {
                u.clearStage = Math.Max(u.clearStage, req.clearStage);
                if (req.curStage > 0) u.curStage = req.curStage;
            }
            return new nStageReturn();
        }

        /// <summary>
        /// The first nameChangeFree renames are free, then each costs nameChangePrice dia.
        /// </summary>
        private static nNameChangeReturn Rename(AccountState state, Slot slot, nIdStr req)
        {
            dConst c = state.System.constData;
            string name = (req.sid ?? "").Trim();
            if (name.Length < c.nameMin || name.Length > c.nameMax) throw Refuse("bad name length");
            foreach (Slot other in state.Slots.Values)
            {
                if (other != slot && other.Play.playUser.playerName == name) throw Refuse("name taken");
            }
            if (slot.Renames >= c.nameChangeFree) PayDia(slot.Play.playCurrency, c.nameChangePrice);
            slot.Renames++;
            slot.Play.playUser.playerName = name;

            nNameChangeReturn ret = new nNameChangeReturn();
            ret.result = new nGoods[0];
            ret.playCurrency = slot.Play.playCurrency;
            ret.playUser = slot.Play.playUser;
            return ret;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // mail

        private static nMailRefreshReturn MailInfo(Slot slot)
        {
            DateTime now = AccountState.Now();
            slot.Mails.RemoveAll(m => m.endAt < now);
            nMailRefreshReturn ret = new nMailRefreshReturn();
            ret.playMail = slot.Mails.ToArray();
            return ret;
        }

        private static nMailRefreshReturn MailPast(Slot slot)
        {
            nMailRefreshReturn ret = new nMailRefreshReturn();
            ret.playMail = slot.PastMails.ToArray();
            return ret;
        }

        /// <summary>
        /// Reads one mail (by id) or every mail (id null): grants its rewards and moves it to the
        /// past mails.
        /// </summary>
        private static nMailGetReturn MailRead(Slot slot, string id)
        {
            List<dMail> read = slot.Mails.FindAll(m => id == null || m.id == id);
            if (id != null && read.Count == 0) throw Refuse("no such mail: " + id);

            List<nGoods> result = new List<nGoods>();
            DateTime now = AccountState.Now();
            foreach (dMail m in read)
            {
                result.AddRange(Grant(slot, m.rewards));
                m.readAt = now;
                slot.Mails.Remove(m);
                slot.PastMails.Add(m);
            }

            nMailGetReturn ret = new nMailGetReturn();
            ret.result = result.ToArray();
            ret.playCurrency = slot.Play.playCurrency;
            ret.playMail = slot.Mails.ToArray();
            return ret;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // coupons

        private static nGoodsGet Coupon(AccountState state, Slot slot, nCoupon req)
        {
            string code = (req.coupon ?? "").Trim();
            SeedCoupon coupon = state.Seed.coupons.Find(c => string.Equals(c.code, code, StringComparison.OrdinalIgnoreCase));
            if (coupon == null) throw Refuse("unknown coupon: " + code);
            if (slot.UsedCoupons.Contains(coupon.code)) throw Refuse("coupon already used: " + code);
            slot.UsedCoupons.Add(coupon.code);

            nGoodsGet ret = new nGoodsGet();
            ret.result = Grant(slot, AccountState.CouponRewards(coupon));
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // test panel

        private static nGoodsGet TestProperty(Slot slot, nGoods req)
        {
            nGoodsGet ret = new nGoodsGet();
            ret.result = new nGoods[] { Grant(slot, req.propertyType, req.propertyId, req.propertyCount) };
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        /// <summary>
        /// As if a new day began: daily quests, daily records, attendance and daily shop counters
        /// start over.
        /// </summary>
        private static nIdCnt TestRefresh(Slot slot)
        {
            NewDay(slot);
            slot.Play.playRecordDaily = cDailyRecord.LocalData();
            foreach (cAttend a in slot.Attends) a.attendAt = DateTime.MinValue;
            foreach (sShopPlay s in slot.Play.playShop)
            {
                if (s.refreshAt != DateTime.MaxValue) s.refreshAt = DateTime.MinValue;
            }
            return new nIdCnt();
        }

        /// <summary>
        /// The first request of a day: the daily quests start over.
        /// </summary>
        private static void NewDay(Slot slot)
        {
            slot.Day = AccountState.Now().Date;
            slot.Play.playQuestDaily = cQuestDaily.LocalDatas();
        }

        /// <summary>
        /// Zeroes one currency (its type-100 id), or every currency when id is 0.
        /// </summary>
        private static nGoodsGet TestResetProperty(AccountState state, Slot slot, int id)
        {
            cGoodsData g = slot.Play.playCurrency;
            if (id == 0)
            {
                cGoodsData fresh = new cGoodsData();
                fresh.lastTime = g.lastTime;
                slot.Play.playCurrency = g = fresh;
            }
            else
            {
                if (id == eRewardType.POINT_ID_DIA) { g.diaFree = 0; g.diaPaid = 0; }
                else AddPoint(g, id, -GetPoint(g, id));
            }
            nGoodsGet ret = new nGoodsGet();
            ret.result = new nGoods[0];
            ret.playCurrency = g;
            return ret;
        }

        private static nIdCnt TestResetMission(AccountState state, Slot slot)
        {
            nPlayData p = slot.Play;
            slot.Mission = 1;
            p.playQuestDaily = cQuestDaily.LocalDatas();
            p.playQuestRepeat = cQuestRepeat.LocalDatas();
            p.playQuestEvent = cQuestEvent.LocalDatas();
            p.playQuestEventAttend = cQuestAttend.Localdatas();
            return new nIdCnt();
        }
    }
}
