using System;

namespace TorbeLor
{
    /// <summary>
    /// Goods granted and the currency after the post; base of the responses that carry currency.
    /// </summary>
    [Serializable]
    public class nGoodsGet
    {
        public nGoods[] result;
        public cGoodsData playCurrency;
    }

    /// <summary>
    /// Request and response of buff/up.
    /// </summary>
    [Serializable]
    public class nAdBuffReturn
    {
        public cAdBuffLevel playBuff;
    }

    [Serializable]
    public class nCharEnhanceGoldReturn
    {
        public nIdLv playCharEnhanceGold;
    }

    /// <summary>
    /// Response of awaken and awaken/change: the awaken slots as the server keeps them.
    /// </summary>
    [Serializable]
    public class nAwakenReturn : nGoodsGet
    {
        public cAwakenData playAwaken;
    }

    /// <summary>
    /// Response of char/enhance/point/reset: the point stats back at level 1, with the dia paid and
    /// the points given back in playCurrency.
    /// </summary>
    [Serializable]
    public class nPointResetReturn : nGoodsGet
    {
        public nIdLv[] playCharEnhancePoint;
    }

    /// <summary>
    /// Response of guardian/growth: the guardian after its growth.
    /// </summary>
    [Serializable]
    public class nGuardianGrowReturn
    {
        public cPlayGuardian playGuardian;
    }

    [Serializable]
    public class nNameChangeReturn : nGoodsGet
    {
        public cPlayData playUser;
    }

    [Serializable]
    public class nPassRewardReturn : nGoodsGet
    {
    }

    [Serializable]
    public class nShopBuyReturn : nGoodsGet
    {
        public sShopPlay playShop;
    }

    /// <summary>
    /// Response of user/stage; nothing in it is read.
    /// </summary>
    [Serializable]
    public class nStageReturn
    {
    }

    [Serializable]
    public class nTreasureEnhanceReturn
    {
        public nIdLvInfo playGearTreasure;
    }

    [Serializable]
    public class nTreasureSellReturn : nGoodsGet
    {
        public nIdLvInfo playGearTreasure;
    }

    /// <summary>
    /// Response of pet/enhance, pet/awaken, pet/compose and pet/composeall: the pet rows changed.
    /// </summary>
    [Serializable]
    public class nPetReturn : nGoodsGet
    {
        public nIdLvInfo[] playPet;
    }

    /// <summary>
    /// Response of skill/enhance/active, skill/enhance/passive and skill/awaken: the skill row changed.
    /// </summary>
    [Serializable]
    public class nSkillReturn : nGoodsGet
    {
        public nIdLvInfo playCharSkill;
    }

    [Serializable]
    public class nMaskEnhanceReturn : nGoodsGet
    {
        public cPlayRelic playRelic;
    }

    [Serializable]
    public class QuestDailyReturn : nGoodsGet
    {
        public cQuestDaily playQuestDaily;
    }

    [Serializable]
    public class QuestDailyAllReturn : nGoodsGet
    {
        public cQuestDaily[] playQuestDaily;
    }

    [Serializable]
    public class QuestRepeatReturn : nGoodsGet
    {
        public cQuestRepeat playQuestRepeat;
    }

    [Serializable]
    public class QuestRepeatAllReturn : nGoodsGet
    {
        public cQuestRepeat[] playQuestRepeat;
    }

    [Serializable]
    public class QuestEventReturn : nGoodsGet
    {
        public cQuestEvent playQuestEvent;
    }

    [Serializable]
    public class QuestEventAllReturn : nGoodsGet
    {
        public cQuestEvent[] playQuestEvents;
    }

    [Serializable]
    public class cQuestMissionReturn : nGoodsGet
    {
    }

    /// <summary>
    /// Response of the trade / roulette / raise event posts; only the row of the event posted to
    /// is read.
    /// </summary>
    [Serializable]
    public class EventServerReturn : nGoodsGet
    {
        public cEventItem playEventTrade;
        public cEventItem playEventRoulette;
        public cEventItem playEventRaise;
    }

    [Serializable]
    public class EventRewardReturn
    {
        public cRewardEvent playEventReward;
    }

    /// <summary>
    /// Response of the costume and colour posts: the worn costume and the palette after the post.
    /// </summary>
    [Serializable]
    public class nCostumeReturn : nGoodsGet
    {
        public cPlayCostume playCostumeInfo;
    }

    /// <summary>
    /// Response of a summon: the goods, and the summon level and exp of its kind after it (0 for
    /// treasure, which has no level).
    /// </summary>
    [Serializable]
    public class nGachaReturn : nGoodsGet
    {
        public int gachaLv;
        public int gachaExp;
    }
}
