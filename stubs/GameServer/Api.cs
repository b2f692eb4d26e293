// Stand-in for the game server's API: routes /api/<path> to its handler and holds the shared helpers (paying, granting).
using System;
using System.Collections.Generic;
using System.Numerics;
using TorbeLor;
using ZenlaVia;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// Applies one request to the state and returns the response object; a refused request
        /// throws ApiError. iserver is the Server header (0 or less: the server of the last login).
        /// </summary>
        public static object Handle(AccountState state, string method, string path, string body, int iserver)
        {
            switch (path)
            {
                // boot and account: no character needed
                case "game/info": return state.GameInfo();
                case "game/master/login": return MasterLogin(state, Read<nToken>(body));
                case "game/login": return Login(state, Read<nToken>(body));
                case "game/system": return state.System;
                case "game/notice": return Notice(state);
                case "game/noticechat": return new dChatNoticeDatas { sysNoticeChat = state.System.sysNoticeChat };
                case "game/removedata": return RemoveData(state, Read<nToken>(body));
                case "game/removeaccount": return RemoveAccount(state, Read<nToken>(body));
            }

            Slot slot = null;
            if (iserver > 0 && state.Slots.ContainsKey(iserver)) slot = state.Slots[iserver];
            if (slot == null) slot = state.Current;
            if (AccountState.Now().Date > slot.Day) NewDay(slot);

            string[] parts = path.Split('/');
            if (path.StartsWith("event/roulette/") && method == "GET") return RouletteSpin(state, slot, Count(parts[2]));
            if (path.StartsWith("event/raise/") && method == "GET") return RaiseDraw(state, slot, Count(parts[2]));
            if (path.StartsWith("gacha/reward/")) return GachaReward(state, slot, parts[2]);
            if (path.StartsWith("gacha/") && parts.Length == 3) return Gacha(state, slot, parts[1], Count(parts[2]));
            if (path.StartsWith("gear/") && parts.Length == 3 && parts[1] != "treasure" && parts[2] != "treasure") return Gear(state, slot, parts[1], parts[2], body);
            if (path.StartsWith("costume/slot/")) return ColorSlotOpen(state, slot, parts[2]);
            if (path.StartsWith("costume/palette/")) return ColorPalette(slot, parts[2], Read<nColorPost>(body));
            if (path.StartsWith("costume/compose/")) return ColorCompose(state, slot, parts[2], Read<nColorPost>(body));

            switch (path)
            {
                // player
                case "game/play": return GamePlay(slot);
                case "user/save": return Save(slot, Read<nSaveData>(body));
                case "user/stage": return Stage(slot, Read<nStageRequest>(body));
                case "user/rename": return Rename(state, slot, Read<nIdStr>(body));

                // mail and coupons
                case "mail/info": return MailInfo(slot);
                case "mail/past": return MailPast(slot);
                case "mail/readone": return MailRead(slot, Read<nIdStr>(body).sid);
                case "mail/readall": return MailRead(slot, null);
                case "coupon/use": return Coupon(state, slot, Read<nCoupon>(body));

                // test panel
                case "test/property": return TestProperty(slot, Read<nGoods>(body));
                case "test/refresh": return TestRefresh(slot);
                case "test/resetproperty": return TestResetProperty(state, slot, 0);
                case "test/resetpropertybyid": return TestResetProperty(state, slot, Read<nIdCnt>(body).sid);
                case "test/resetmission": return TestResetMission(state, slot);

                // shop, pass, buff, boxes
                case "shop/buy": return ShopBuy(state, slot, Read<nIdBuyCnt>(body));
                case "pass/reward": return PassReward(state, slot, Read<nIdLvInfo>(body));
                case "buff/up": return BuffUp(slot, Read<nAdBuffReturn>(body));
                case "box/open": return BoxOpen(state, slot, Read<nIdCnt>(body));
                case "pvp/reward/mission": return PvpReward(state, slot, Read<nIdCnt>(body), false);
                case "pvp/reward/tier": return PvpReward(state, slot, Read<nIdCnt>(body), true);
                case "pvp/rank": return PvpRank(state, slot);
                case "pvp/spec": return PvpSpec(state, slot);
                case "pvp/join": return PvpJoin(slot, Read<cPvpPlay>(body));
                case "pvp/result": return PvpResult(state, slot, Read<nIdCnt>(body));

                // attendance, quests, missions, events
                case "attend/info": return AttendInfo(state, slot, Read<AttendTypeRequest>(body), false);
                case "attend/get": return AttendInfo(state, slot, Read<AttendTypeRequest>(body), true);
                case "mission": return Mission(state, slot);
                case "quest/daily": return QuestDaily(state, slot, Read<nIdLv>(body));
                case "quest/dailyall": return QuestDailyAll(state, slot, Read<nIdCnts>(body));
                case "quest/repeat": return QuestRepeat(state, slot, Read<nIdCnt>(body));
                case "quest/repeatall": return QuestRepeatAll(state, slot, Read<nIdCnts>(body));
                case "event/mission": return EventMission(state, slot, Read<nIdLv>(body));
                case "event/missionAll": return EventMissionAll(state, slot, Read<nIdCnts>(body));
                case "event/trade": return EventTrade(state, slot, Read<nIdBuyCnt>(body));
                case "event/roulette": return RouletteReward(state, slot, Read<nIdBuyCnt>(body));
                case "event/reward": return EventReward(state, slot);

                // growth
                case "char/enhance/gold": return CharEnhance(slot, Read<nIdEnhance>(body), slot.Play.playCharEnhanceGold);
                case "char/enhance/point": return CharEnhance(slot, Read<nIdEnhance>(body), slot.Play.playCharEnhancePoint);
                case "gear/enhance/treasure": return TreasureEnhance(state, slot, Read<nIdEnhance>(body));
                case "gear/treasure/sell": return TreasureSell(state, slot, Read<nIdCnt>(body));
                case "relic/enhance": return RelicEnhance(state, slot, Read<nMaskEnhancePost>(body));
                case "pet/extra": return PetExtra(state, slot, Read<nIdExtras>(body));
                case "guardian/extra": return GuardianExtra(state, slot, Read<nIdExtras>(body));

                // pets and skills
                case "pet/enhance": return PetEnhance(state, slot, Read<nIdLv>(body));
                case "pet/awaken": return PetAwaken(state, slot, Read<nIdLv>(body));
                case "pet/compose": return PetCompose(state, slot, Read<nIdCnt>(body));
                case "pet/composeall": return PetCompose(state, slot, Read<nIdCnts>(body));
                case "skill/enhance/active": return SkillEnhance(state, slot, Read<nIdLv>(body), true);
                case "skill/enhance/passive": return SkillEnhance(state, slot, Read<nIdLv>(body), false);
                case "skill/awaken": return SkillAwaken(state, slot, Read<nIdLv>(body));

                // costumes, colours, profile
                case "costume/outfit": return CostumeWear(slot, Read<nIdCnt>(body), false);
                case "costume/weapon": return CostumeWear(slot, Read<nIdCnt>(body), true);
                case "costume/color": return ColorSet(slot, Read<nColorPost>(body));
                case "profile/icon": return ProfileUnlock(state, slot, Read<nIdCnt>(body), false);
                case "profile/title": return ProfileUnlock(state, slot, Read<nIdCnt>(body), true);
                case "profile/change/icon": return ProfileChange(slot, Read<nIdCnt>(body), false);
                case "profile/change/title": return ProfileChange(slot, Read<nIdCnt>(body), true);

                // awakening, level-point reset, guardian growth
                case "awaken": return AwakenOpen(slot, Read<cAwakenData>(body));
                case "awaken/change": return AwakenChange(state, slot, Read<cAwakenData>(body));
                case "char/enhance/point/reset": return PointReset(state, slot);
                case "guardian/growth": return GuardianGrowth(state, slot, Read<nGuardianGrowPost>(body));

                // dungeons
                case "dg/gold": case "dg/reinstone": case "dg/pet": case "dg/awakenstone": case "dg/awaken": case "dg/relic":
                case "guardian/dg": return Dungeon(state, slot, path, Read<nDungeonRequest>(body));
            }
            throw new ApiError(ResCode.NO_FILE, "no such api: " + method + " " + path);
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // helpers

        /// <summary>
        /// The request body as the game's wire type; an empty body is a new one.
        /// </summary>
        private static T Read<T>(string body) where T : new()
        {
            if (string.IsNullOrWhiteSpace(body)) return new T();
            T ret;
            try { ret = AsteriskCode.DecodeJson<T>(body); }
            catch (Exception e) { throw new ApiError(ResCode.INVALID_REQUEST_FORMAT, "bad body: " + e.Message); }
            if (ret == null) throw new ApiError(ResCode.INVALID_REQUEST_FORMAT, "bad body");
            return ret;
        }

        private static int Count(string s)
        {
            int n;
            if (!int.TryParse(s, out n) || n <= 0) throw new ApiError(ResCode.INVALID_REQUEST_FORMAT, "bad count: " + s);
            return n;
        }

        private static ApiError Refuse(string message)
        {
            return new ApiError(ResCode.INVALID_REQUEST_FORMAT, message);
        }

        /// <summary>
        /// Takes dia, free ones first.
        /// </summary>
        private static void PayDia(cGoodsData g, int n)
        {
            if (n < 0 || g.diaFree + g.diaPaid < n) throw Refuse("not enough dia");
            int free = Math.Min(g.diaFree, n);
            g.diaFree -= free;
            g.diaPaid -= n - free;
        }

        /// <summary>
        /// Takes a currency (type 100) by its id.
        /// </summary>
        private static void Pay(cGoodsData g, int id, BigInteger n)
        {
            if (id == eRewardType.POINT_ID_DIA) { PayDia(g, (int)n); return; }
            if (GetPoint(g, id) < n) throw Refuse("not enough of currency " + id);
            AddPoint(g, id, -n);
        }

        public static BigInteger GetPoint(cGoodsData g, int id)
        {
            switch (id)
            {
                case 1: return g.diaPaid;
                case eRewardType.POINT_ID_DIA: return g.diaFree + g.diaPaid;
                case eRewardType.POINT_ID_GOLD: return g.gold;
                case 12: return g.point;
                case 13: return g.gearReinStone;
                case 14: return g.gearAwakenStone;
                case 15: return g.changeStone;
                case 16: return g.pudding;
                case 17: return g.skillReinStone;
                case 18: return g.skillAwakenStone;
                case 19: return g.condMight;
                case 20: return g.gachaWeapon;
                case 21: return g.gachaArmor;
                case 22: return g.gachaAcc;
                case 23: return g.gachaTreasure;
                case 24: return g.mileage;
            }
            return 0;
        }

        /// <summary>
        /// Currency ids (type 100): 1 paid dia, 3 dia, 11 gold, 12 level points, 13 gear stone,
        /// 14 awaken stone, 15 change stone, 16 pudding, 17 skill stone, 18 skill awaken stone,
        /// 19 relic currency, 20-23 gacha points (weapon, armor, acc, treasure), 24 mileage.
        /// </summary>
        public static void AddPoint(cGoodsData g, int id, BigInteger n)
        {
            int i = (int)BigInteger.Max(int.MinValue, BigInteger.Min(int.MaxValue, n));
            switch (id)
            {
                case 1: g.diaPaid += i; break;
                case eRewardType.POINT_ID_DIA: g.diaFree += i; break;
                case eRewardType.POINT_ID_GOLD: g.gold += n; if (n < 0) g.goldUsed -= n; break;
                case 12: g.point += i; break;
                case 13: g.gearReinStone += i; break;
                case 14: g.gearAwakenStone += i; break;
                case 15: g.changeStone += i; break;
                case 16: g.pudding += i; break;
                case 17: g.skillReinStone += i; break;
                case 18: g.skillAwakenStone += i; break;
                case 19: g.condMight += i; break;
                case 20: g.gachaWeapon += i; break;
                case 21: g.gachaArmor += i; break;
                case 22: g.gachaAcc += i; break;
                case 23: g.gachaTreasure += i; break;
                case 24: g.mileage += i; break;
            }
        }

        /// <summary>
        /// Grants rewards (times n) to the slot and returns them as the goods the client shows.
        /// </summary>
        private static nGoods[] Grant(Slot slot, IList<nReward> rewards, int n = 1)
        {
            List<nGoods> ret = new List<nGoods>();
            if (rewards == null) return ret.ToArray();
            foreach (nReward r in rewards)
            {
                if (r == null || r.rewardType == 0) continue;
                ret.Add(Grant(slot, r.rewardType, r.rewardId, r.rewardCount * n));
            }
            return ret.ToArray();
        }

        private static nGoods Grant(Slot slot, int itype, int iid, BigInteger count)
        {
            nPlayData p = slot.Play;
            int icount = (int)BigInteger.Min(int.MaxValue, count);
            switch (itype)
            {
                case eRewardType.PRO_TYPE_ADREMOVE: p.playUser.adRemove = true; break;
                case eRewardType.PRO_TYPE_POINT: AddPoint(p.playCurrency, iid, count); break;
                case eRewardType.PRO_TYPE_WEAPON: AddInfo(p.playGearWeapon, iid, icount); break;
                case eRewardType.PRO_TYPE_CAPE: AddInfo(p.playGearCape, iid, icount); break;
                case eRewardType.PRO_TYPE_HAT: AddInfo(p.playGearHat, iid, icount); break;
                case eRewardType.PRO_TYPE_SHOES: AddInfo(p.playGearShoes, iid, icount); break;
                case eRewardType.PRO_TYPE_EARRING: AddInfo(p.playGearEarring, iid, icount); break;
                case eRewardType.PRO_TYPE_NECKLACE: AddInfo(p.playGearNecklace, iid, icount); break;
                case eRewardType.PRO_TYPE_RING: AddInfo(p.playGearRing, iid, icount); break;
                case eRewardType.PRO_TYPE_TREASURE: AddInfo(p.playGearTreasure, iid, icount); break;
                case eRewardType.PRO_TYPE_PET: AddInfo(p.playPet, iid, 0); break;
                case eRewardType.PRO_TYPE_PET_PIECE: AddInfo(p.playPet, iid, icount, false); break;
                case eRewardType.PRO_TYPE_DUNGEON_TICKET_GOLD: p.playDgGold.ticket += icount; break;
                case eRewardType.PRO_TYPE_DUNGEON_TICKET_PET: p.playDgPet.ticket += icount; break;
                case eRewardType.PRO_TYPE_DUNGEON_TICKET_REIN: p.playDgReinStone.ticket += icount; break;
                case eRewardType.PRO_TYPE_DUNGEON_TICKET_AWAK: p.playDgAwakenStone.ticket += icount; break;
                case eRewardType.PRO_TYPE_DUNGEON_TICKET_GUARD: p.playDgRelic.ticket += icount; break;
                case eRewardType.PRO_TYPE_PVP_TICKET: p.playPvp.ticket += icount; break;
                case eRewardType.PRO_TYPE_COSTUME: p.playCostumeOutfit = AddId(p.playCostumeOutfit, iid); break;
                case eRewardType.PRO_TYPE_WEAPON_SKIN: p.playCostumeWeapon = AddId(p.playCostumeWeapon, iid); break;
                // Colours go where the client's AddGoods files them (DataHandler.cs:702-704): 411 eye, 412 hair, 413 top.
                case eRewardType.PRO_TYPE_COLOR_HAIR: p.playColorEye = AddCnt(p.playColorEye, iid, icount); break;
                case eRewardType.PRO_TYPE_COLOR_SKIN: p.playColorTop = AddCnt(p.playColorTop, iid, icount); break;
                case eRewardType.PRO_TYPE_COLOR_EYE: p.playColorHair = AddCnt(p.playColorHair, iid, icount); break;
                case eRewardType.PRO_TYPE_EQUIP_BOX: p.playBox = AddCnt(p.playBox, iid, icount); break;
                case eRewardType.PRO_TYPE_ICON: p.playProfileIcon = AddId(p.playProfileIcon, iid); break;
                case eRewardType.PRO_TYPE_TITLE: p.playProfileTitle = AddId(p.playProfileTitle, iid); break;
            }
            return new nGoods(itype, iid, count);
        }

        private static void AddInfo(nIdLvInfo[] rows, int iid, int icount, bool bhave = true)
        {
            if (rows == null) return;
            foreach (nIdLvInfo r in rows)
            {
                if (r.sid != iid) continue;
                // As the client's AddGearEquip: the first copy is owned at level 1, the rest count.
                if (bhave && !r.have) { r.have = true; r.lv = 1; r.awaken = 1; r.cnt += Math.Max(0, icount - 1); }
                else r.cnt += icount;
                return;
            }
        }

        private static int[] AddId(int[] ids, int iid)
        {
            if (Array.IndexOf(ids, iid) >= 0) return ids;
            List<int> ret = new List<int>(ids) { iid };
            return ret.ToArray();
        }

        private static nIdCnt[] AddCnt(nIdCnt[] rows, int iid, int icount)
        {
            foreach (nIdCnt r in rows)
            {
                if (r.sid == iid) { r.cnt += icount; return rows; }
            }
            List<nIdCnt> ret = new List<nIdCnt>(rows) { new nIdCnt(iid, icount) };
            return ret.ToArray();
        }
    }
}
