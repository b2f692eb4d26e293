using System;

namespace TorbeLor
{
    /// <summary>
    /// Login / account request: the sign-in token and, for a server login, the server number.
    /// </summary>
    [Serializable]
    public class nToken
    {
        public string token;
        public int server;

        public nToken()
        {
        }

        public nToken(string token)
        {
            this.token = token;
        }

        public nToken(string token, int server)
        {
            this.token = token;
            this.server = server;
        }
    }

    /// <summary>
    /// Batch of ids with counts (quest / mission claim all).
    /// </summary>
    [Serializable]
    public class nIdCnts
    {
        public int[] sid;
        public int[] cnt;

        public nIdCnts()
        {
        }

        public nIdCnts(int[] sid)
        {
            this.sid = sid;
        }

        public nIdCnts(int[] sid, int[] cnt)
        {
            this.sid = sid;
            this.cnt = cnt;
        }
    }

    /// <summary>
    /// Request with one string: a mail id, a new nickname.
    /// </summary>
    [Serializable]
    public class nIdStr
    {
        public string sid;

        public nIdStr()
        {
        }

        public nIdStr(string sid)
        {
            this.sid = sid;
        }
    }

    /// <summary>
    /// Hold-to-enhance result sent on release: level (and count) before and after, tries and goods
    /// spent. aftLv/aftCnt start at the before values.
    /// </summary>
    [Serializable]
    public class nIdEnhance
    {
        public int sid;
        public int befLv;
        public int aftLv;
        public int befCnt;
        public int aftCnt;
        public int tryCount;
        public int useGoods;

        public nIdEnhance()
        {
        }

        public nIdEnhance(int sid, int lv)
        {
            this.sid = sid;
            befLv = aftLv = lv;
        }

        public nIdEnhance(int sid, int lv, int cnt) : this(sid, lv)
        {
            befCnt = aftCnt = cnt;
        }
    }

    /// <summary>
    /// Guardian growth: the guardian, and one gear type and id per piece fed to it.
    /// </summary>
    [Serializable]
    public class nGuardianGrowPost
    {
        public int guardianType;
        public int[] gearTypes;
        public int[] gearIds;
    }

    [Serializable]
    public class nCoupon
    {
        public string coupon;

        public nCoupon()
        {
        }

        public nCoupon(string coupon)
        {
            this.coupon = coupon;
        }
    }

    /// <summary>
    /// Relic enhance: which relic slot, and whether it is an upgrade.
    /// </summary>
    [Serializable]
    public class nMaskEnhancePost
    {
        public int relicType;
        public bool isUpgrade;
    }

    /// <summary>
    /// Colour posts of the customize screen: the part (0 hair, 1 top, 2 eye), a palette slot and a
    /// colour id.
    /// </summary>
    [Serializable]
    public class nColorPost
    {
        public int colorType;
        public int slot;
        public int colorId;

        public nColorPost()
        {
        }

        public nColorPost(int colortype, int islot, int colorid)
        {
            colorType = colortype;
            slot = islot;
            colorId = colorid;
        }
    }
}
