/*
 * Shows a row of event reward slots, one for each direct child of the cell. InitCell sizes every
 * array to the child count and caches each slot's widgets. SetData asks EventMgr for each slot's
 * reward index, hides slots whose index is negative, and fills the rest with the icon, name, count
 * and remaining stock. The remaining stock is the system limit minus the count in the player's
 * record.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EScrEventRaise : EScrCell {

	GameObject[] goItems, soldOut;
	
	Image[] imgIcons;
	TextMeshProUGUI[] txtNames, txtAvails, txtCounts, txtLefts;
	
	public override void InitCell ()
	{
		Transform tfRoot = transform;
		int nCount = tfRoot.childCount;
		goItems = new GameObject[nCount];
		imgIcons = new Image[nCount];
		txtNames = new TextMeshProUGUI[nCount];
		txtAvails = new TextMeshProUGUI[nCount];
		txtCounts = new TextMeshProUGUI[nCount];
		txtLefts = new TextMeshProUGUI[nCount];
		soldOut = new GameObject[nCount];
		// Each child must contain icon, txtName, txtAvail, txtCount, txtLeft and EventRaise
		// objects, or Find returns null and the cell fails here.
		for (int i = 0; i < nCount; i++) {
			Transform tf = tfRoot.GetChild (i);
			goItems[i] = tf.gameObject;
			imgIcons[i] = tf.Find ("icon").GetComponent <Image> ();
			txtNames[i] = tf.Find ("txtName").GetComponent <TextMeshProUGUI> ();
			txtAvails[i] = tf.Find ("txtAvail").GetComponent <TextMeshProUGUI> ();
			txtCounts [i] = tf.Find ("txtCount").GetComponent <TextMeshProUGUI> ();
			txtLefts [i] = tf.Find ("txtLeft").GetComponent <TextMeshProUGUI> ();
			soldOut [i] = tf.Find ("EventRaise").gameObject;
		}
	}

	public override void RefreshCellView ()
	{
		SetData (itemID);
	}

	public override void SetData (int itemid)
	{
		itemID = itemid;
		
		for (int i = 0; i < goItems.Length; i++) {
			
			int nIndex = EventMgr.SGetRaiseRewardIndex (itemid, i);
			if (nIndex < 0) {
				goItems[i].gameObject.SetActive (false);
			}
			else {
				
				TorbeLor.nGoods goods = EventMgr.SGetRaiseReward (nIndex);

				imgIcons[i].sprite = AddressableMgr.GetIcon(goods.propertyType, goods.propertyId);
				txtNames[i].text = FormatString.GetGoodsName (goods.propertyType, goods.propertyId);
				txtCounts[i].text = goods.propertyCount.ToString();
				txtAvails[i].gameObject.SetActive (false);

				int nTotal = 0;
				// Scans the player's rewards from the end for the entry whose sid matches this
				// reward's id; the first hit from the end is used, and with no match nTotal stays
				// 0, so full stock is shown.
				for (int j = DataHandler.GetPlayEventRaise().rewards.Length; j > 0; j--) {
					if (DataHandler.GetPlayEventRaise().rewards[j-1].sid == DataHandler.GetSysEventRaise().rewards[nIndex].id) {
						nTotal = DataHandler.GetPlayEventRaise().rewards[j-1].cnt;
						break;
					}
				}
				// For example, a limit of 5 with 2 already taken reads as 3 of 5.
				txtLefts[i].text = FormatString.StringFormat (LocalizationText.GetText ("even_left_goods_count"), 
					DataHandler.GetSysEventRaise().rewards[nIndex].cnt - nTotal, 
					DataHandler.GetSysEventRaise().rewards[nIndex].cnt);;

				// The sold-out overlay appears once the remaining count reaches zero or below.
				if (DataHandler.GetSysEventRaise().rewards[nIndex].cnt - nTotal > 0) {
					soldOut [i].SetActive (false);
				}
				else {
					soldOut [i].SetActive (true);
				}
				goItems[i].gameObject.SetActive (true);
			}
		}
	}
	
	public void OnBtnSelect (int ichildindex)
	{
		// Passes the row id and the tapped slot's child index to BagMgr.
		BagMgr.SSelectConsume (itemID, ichildindex);
	}
}
