/// <summary>
/// Keeps an item id and a counter. BtnPress passes the stored id to GuardianMgr.DelExpGear.
/// </summary>
public class GoodsGuardianSlotItem : GoodsItem
{
    int count = 0;
    int itemId = 0;

    public void PlusCount()
    {
        count++;
    }

    public void SetItemId(int id)
    {
        itemId = id;
    }

    public void BtnPress()
    {
        GuardianMgr.DelExpGear(itemId);
    }
}
