/*
 * Fills one event exchange offer. SetData calls Init on every use, so callers need no separate
 * setup. It shows the reward's icon, title, count and price, works out the remaining purchases
 * from the player's trade record, and picks the sold-out, too-expensive or buyable state.
 * PressButton hands the stored itemID and offer to EventMgr.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EscrExchangePanel : MonoBehaviour
{
	TextMeshProUGUI txtTitle, txtBuyCount, txtGoodsCount, txtPrice;
	ButtonIV btnBuy;
	Image imgGoods;
	Image imgSpendPrice;
	GameObject soldOut;
	TextMeshProUGUI txtSoldOut;
	private int itemID;

	int[] goodsId;
	TorbeLor.nRewardLimit Goods;

	public void Init ()
	{
		imgGoods = transform.Find ("explainImg").GetComponent <Image> ();
		txtTitle = transform.Find ("txtGoodTitle").GetComponent <TextMeshProUGUI> ();
		txtBuyCount = transform.Find ("txtChangeCount").GetComponent <TextMeshProUGUI> ();
		txtGoodsCount = transform.Find ("txtCount").GetComponent <TextMeshProUGUI> ();
		btnBuy = transform.Find ("btnBuy").GetComponent <ButtonIV> ();
		txtPrice = btnBuy.transform.Find ("txtCount").GetComponent <TextMeshProUGUI> ();

		imgSpendPrice = btnBuy.transform.Find ("imgGoods").GetComponent <Image> ();
		soldOut = transform.Find ("soldOut").gameObject;
		txtSoldOut = soldOut.transform.Find ("txtGoodTitle").GetComponent <TextMeshProUGUI> ();
	}
	
	public void SetData (int itemid, TorbeLor.nRewardLimit goods)
	{

		// Init repeats every Find lookup each time SetData runs.
		Init ();
		itemID = itemid;
		Goods = goods;

		imgGoods.sprite = AddressableMgr.GetIcon (goods.rewardType, goods.rewardId);

		txtTitle.text = LocalizationText.GetText (FormatString.CombineAll ("currency", goods.rewardId));
		// Reward ids above 300 take their title from an "item" key instead of a "currency" key.
		if (goods.rewardId > 300) {
			txtTitle.text = LocalizationText.GetText (FormatString.CombineAll ("item", goods.rewardId));
		}
		txtGoodsCount.text = goods.rewardCount.ToString ();
		txtPrice.text = goods.price.ToString ();

		// With no matching trade record nTotal stays 0, which takes the sold-out branch below.
		int nTotal = 0;
		for (int i = 0; i < DataHandler.GetPlayEventTrade ().rewards.Length; i++) {
			// Trade sids are one-based: itemid 2 matches sid 3. The loop does not stop, so the
			// last matching record wins.
			if (itemid == DataHandler.GetPlayEventTrade ().rewards [i].sid - 1) {
				nTotal = goods.limitCnt - (int)DataHandler.GetPlayEventTrade ().rewards [i].buyCnt;
            }
                
		}
		// The displayed count never goes below zero: a limit of 5 with 7 bought shows 0 of 5.
		txtBuyCount.text = FormatString.StringFormat (LocalizationText.GetText ("event_exchange_count"), Mathf.Max (nTotal, 0), goods.limitCnt);

		//재화 0+  예외처리
		if(nTotal <= 0) 
		{
						btnBuy.interactable = false;
						soldOut.SetActive (true);
						txtSoldOut.text = LocalizationText.GetText ("event_shop_soldout"); 	//매진!
						txtPrice.color = new Color(1.0f,1.0f,1.0f);
		} 
		else if (goods.price > DataHandler.GetPlayEventTrade ().item) {
			btnBuy.interactable = false;
			txtPrice.color = new Color(1.0f, 0.44705883f, 0.44705883f, 1.0f);
		}
		else {
			btnBuy.interactable = true;
			soldOut.SetActive (false);
			txtPrice.color = new Color(1.0f,1.0f,1.0f);
		}
	}
	
	public void PressButton ()
	{
		SoundMgr.PlaySfx (SoundName.BtnPress);
		// Sends the offer stored by the last SetData call.
		EventMgr.TradeRewardSetting(itemID,Goods);
	}
}
