using System;
using System.Numerics;
using TorbeLor;
using Xunit;

// The rules the wire types carry: BigInteger and DateTime values travel in their string twins
// through the game's own AsteriskCode (JsonUtility with Unity's field rules).
public class WireTests
{
    [Fact]
    public void BigIntegerAndDateTwinsSurviveTheRoundTrip()
    {
        cGoodsData goods = new cGoodsData();
        goods.gold = BigInteger.Parse("123456789012345678901234567890");
        goods.lastTime = new DateTime(2026, 12, 14, 10, 30, 5);

        string json = System.Text.Encoding.UTF8.GetString(AsteriskCode.EncodeJson(goods));
        cGoodsData back = AsteriskCode.DecodeJson<cGoodsData>(json);

        Assert.Contains("\"_gold\":\"123456789012345678901234567890\"", json);
        Assert.Equal(goods.gold, back.gold);
        Assert.Equal(goods.lastTime, back.lastTime);
    }
}
