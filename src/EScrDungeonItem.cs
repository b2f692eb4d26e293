/*
 * Fills one row of a dungeon difficulty list. InitCell caches the child objects under "Unlock" and
 * "Lock" once. SetData then turns the row index into a dungeon id, writes the stage label,
 * recommended power and ticket cost, and picks the locked, cleared or challenge look from the
 * player's clear level. RefreshCellView re-runs SetData with the stored itemID, so InitCell must
 * run before either. The id from SetData is kept in a field so that OnBtnGoDungeon enters that
 * stage.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EscrDungeonItem : EScrCell{
	// 던전 Scr 안에 들어가는 Cell.
	
	GameObject unlockSet, lockSet;
	GameObject clearStamp;
	ButtonIV btnTry;
	Image imgTicket;
	TextMeshProUGUI btnTicket, txtEnter;
	GameObject imgHighlight;
	TextMeshProUGUI txtLevel, txtCur, txtUnlockCondition;
	
	/// <summary>
	/// All paths are relative: the stamp, button and labels sit under "Unlock" and the condition
	/// text under "Lock", so a renamed child makes Find or the following access fail.
	/// </summary>
	public override void InitCell ()
	{
		unlockSet = transform.Find ("Unlock").gameObject;
		lockSet = transform.Find ("Lock").gameObject;
		clearStamp = unlockSet.transform.Find ("Clear").gameObject;
		btnTry = unlockSet.transform.Find ("btnChallenge").GetComponent <ButtonIV>();
		txtEnter = btnTry.transform.Find ("txt").GetComponent <TextMeshProUGUI>();
		txtEnter.text = LocalizationText.GetText ("all_enter");
		imgTicket = btnTry.transform.Find("icon").GetComponent <Image> ();
		btnTicket = btnTry.transform.Find ("txtPrice").GetComponent <TextMeshProUGUI>();
		imgHighlight = unlockSet.transform.Find ("imgCurrent").gameObject;
		txtLevel = unlockSet.transform.Find ("txtLevel").GetComponent <TextMeshProUGUI>();
		txtCur = unlockSet.transform.Find ("txtCur").GetComponent <TextMeshProUGUI>();
		txtUnlockCondition = lockSet.transform.Find ("UnlockCondition").GetComponent <TextMeshProUGUI>();
	}
	
	public override void Localize ()
	{
		txtEnter.text = LocalizationText.GetText ("all_enter");
	}
	
	/// <summary>
	/// One-based: SetData reads diffs at dungeonId-1, so the id must lie between 1 and the number
	/// of difficulty entries.
	/// </summary>
	int dungeonId = 0;
	
	public override void SetData(int itemid) // itemID = data index / dungeonId = dungeon ID.
	{
		itemID = itemid;

		if(DungeonMgr.GetDungeonKind() == DungeonMgr.DungeonKind.PetDG)
		{
			// For pet dungeons iType picks a block of dungeonPetStageMax stages; with a max of 10,
			// iType 2 and itemID 3 give dungeonId 23, and the label below shows ((23-1)%10)+1 = 3.
			dungeonId = itemID + (iType * DataHandler.Const.dungeonPetStageMax);
			txtLevel.text = FormatString.StringFormat (LocalizationText.GetText ("stage_select_stage"), ((dungeonId-1)%10)+1);
		}
		else
		{
			dungeonId = itemID;
			txtLevel.text = FormatString.StringFormat (LocalizationText.GetText ("dg_diff"), dungeonId);
		}

		// Starts from the cleared look; only the next uncleared stage swaps the stamp for the
		// challenge button below.
		clearStamp.SetActive (true);
		btnTry.gameObject.SetActive (false);

		System.Numerics.BigInteger batAtk = DataHandler.CalcBattlePower(
			DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[dungeonId-1].monAtk,
			DataHandler.GetDungeonTypeInfo(DungeonMgr.GetDungeonKind()).diffs[dungeonId-1].monHp);
		txtCur.text = FormatString.StringFormat (LocalizationText.GetText("recommand_battlepower"), FormatString.BigIntString1(batAtk));
		txtUnlockCondition.text = LocalizationText.GetText ("awaken_unlock_dungeon");
		btnTicket.text = "1";
		imgTicket.sprite = AddressableMgr.GetDungeonPanel (100 + (int)DungeonMgr.GetDungeonKind());

		int dungeonClearLevel = DataHandler.GetDungeonClearLevel (DungeonMgr.GetDungeonKind());
		
		// Stages up to one past the clear level are unlocked: with clear level 5, stages 1 to 5
		// show the stamp, 6 shows the button and 7 onward show the lock set.
		if (dungeonId <= dungeonClearLevel + 1) {
			unlockSet.SetActive (true);
			lockSet.SetActive (false);
		} else {
			unlockSet.SetActive (false);
			lockSet.SetActive (true);
		}
		
		if (dungeonId == dungeonClearLevel + 1) {
			clearStamp.SetActive (false);
			btnTry.gameObject.SetActive (true);
		}

		// The stage matching DungeonMgr's current selection gets the highlight and yellow label;
		// every other row is reset to white.
		if (dungeonId == DungeonMgr.GetSelectDgLv()) {
			imgHighlight.SetActive (true);
			txtLevel.color = Global.CLR_TextYellow;
		}
		else {
			imgHighlight.SetActive (false);
			txtLevel.color = new Color(1,1,1);
		}

		//도전권이 있을 때만 액티브 됨
		if(DataHandler.GetPlayerDungeonInfoKind(DungeonMgr.GetDungeonKind(), 0).ticket > 0)
		{
			// The button stays visible but is only clickable while entry 0 of the player's record
			// for this dungeon kind has a positive ticket count.
			btnTry.interactable = true;
		}
		else
		{
			btnTry.interactable = false;
		}
	}
	
	public override void RefreshCellView ()
	{
		base.RefreshCellView ();
		SetData (itemID);
	}
	
	// 버튼 이벤트 처리 함수.
	public void OnBtnSelect() {

		SoundMgr.PlaySfx (SoundName.BtnPress);
		//데이터 확인하기 위한 Log
		Debug.Log("item id : "+ itemID.ToString());
		Debug.Log("calc : "+ itemID.ToString() +(DungeonMgr.GetSelectPetArea()*DataHandler.Const.dungeonPetStageMax).ToString());
		// The reward key has the same shape as the pet dungeonId in SetData, but takes its block
		// from the selected pet area rather than from iType.
		DungeonMgr.SetRewardList(itemID + (DungeonMgr.GetSelectPetArea() * DataHandler.Const.dungeonPetStageMax));
	}

	// 입장 버튼 이벤트 처리 함수.
	public void OnBtnGoDungeon() {
		SoundMgr.PlaySfx (SoundName.BtnPress);
		// Uses the dungeonId stored by the most recent SetData call.
		DungeonMgr.SPresetSetting (dungeonId);
	}

	public void UpdateCell(){

	}
}
