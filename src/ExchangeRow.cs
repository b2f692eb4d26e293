/*
 * Lays out one row of four exchange panels for the event trade rewards. Row itemID covers rewards
 * itemID*4 to itemID*4+3. Full rows show all four panels, the row equal to rewards.Length / 4
 * shows only the leftover rewards, and later rows are left unchanged.
 */
using UnityEngine;

public class ExchangeRow : EScrCell
{
    EscrExchangePanel [] exchangePanel;
    public override void InitCell()
    {
        exchangePanel = new EscrExchangePanel[4];
        exchangePanel[0] = transform.Find("EscrGoodsExchangePanel").GetComponent<EscrExchangePanel>();
        exchangePanel[1] = transform.Find("EscrGoodsExchangePanel (1)").GetComponent<EscrExchangePanel>();
        exchangePanel[2] = transform.Find("EscrGoodsExchangePanel (2)").GetComponent<EscrExchangePanel>();
        exchangePanel[3] = transform.Find("EscrGoodsExchangePanel (3)").GetComponent<EscrExchangePanel>();

    }
    public override void SetData(int itemid)
    {
        itemID = itemid;

        // With 10 rewards, 10 / 4 = 2, so rows 0 and 1 are full and row 2 is partial: 10 % 4 = 2
        // shows panels 0 and 1 with rewards 8 and 9. An exact multiple of four hides all four
        // panels in this row.
        if(DataHandler.GetSysEventTrade().rewards.Length/4 ==itemid)
        {
            for (int i = 0; i < 4; i++)
            {
                // not show 
                if (DataHandler.GetSysEventTrade().rewards.Length % 4 < i + 1)
                {
                    exchangePanel[i].gameObject.SetActive(false);
                }
                else
                {
                    exchangePanel[i].gameObject.SetActive(true);
                    // The first argument is the reward's index in the whole list.
                    exchangePanel[i].SetData(i + itemid * 4, DataHandler.GetSysEventTrade().rewards[i + itemid * 4]);
                }


            }
        }
        else if(DataHandler.GetSysEventTrade().rewards.Length / 4 > itemid)
        {
            for (int i = 0; i < 4; i++)
            {
              exchangePanel[i].gameObject.SetActive(true);
              exchangePanel[i].SetData(i + itemid * 4, DataHandler.GetSysEventTrade().rewards[i + itemid * 4]);
                


            }

        }









    }
    public override void RefreshCellView()
    {
        base.RefreshCellView();
        SetData(itemID);
    }

    public void UpdateCell()
    {
    }

}
