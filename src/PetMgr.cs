/*
 * Drives the pet screen for the single live instance in curMgr, which Awake sets; the static S*
 * methods called by list cells and other screens go through it and return early or a default when
 * there is none. The grid shows pet ids sorted ascending, four per row. A first tap selects a pet;
 * a second tap on it toggles it in the preset in use, and ApplyPreset then saves, hands the preset
 * to BattleMgr and recalculates stats. Enhance, awaken and compose check costs locally, then send
 * through RequestGrow, which counts requests in iLoading and holds the cover camera until an
 * answer comes back; compose takes the spirits before sending and returns them on failure.
 * Extra-option rerolls are paid and applied locally before ExtraOptionReroll.Send, and while its
 * auto mode runs, tab switching and the growth buttons ignore input.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Pet screen: pets and pet spirits (select), pet presets (equip, switch, saved in PlayData.petPresets), pet enhance (pudding) and awaken (the pet's spirits), spirit compose of one pet or of the rarities chosen in the rarity popup, pet extra-option reroll and auto-reroll, menu lock and badge.
/// </summary>
public class PetMgr : MonoBehaviour
{
	/// <summary>
	/// Set by Awake, so it is the last instance to wake.
	/// </summary>
	private static PetMgr curMgr;

	/// <summary>
	/// The grid cell at row r, column c shows the sorted id at index r*4+c; row 2, column 1 is
	/// index 9.
	/// </summary>
	private const int I_Cols = 4;
	// Pudding per enhance (times rarity and level) and spirits per awaken (times the awaken); Api.Pet.cs asks the same.
	private const int I_EnhancePudding = 10;
	/// <summary>
	/// For example, a rarity 3 pet at level 5 costs 10*3*5 = 150 pudding per enhance, and awakening
	/// from awaken 2 costs 10*2 = 20 of its spirits.
	/// </summary>
	private const int I_AwakenSpirits = 10;

	/// <summary>
	/// petParts for the pet tab and petSoul for the spirit tab; it picks the title key and what the
	/// selected-pet panel shows.
	/// </summary>
	private TorbeLor.eItemType eSvType = TorbeLor.eItemType.petParts;
	/// <summary>
	/// -1 means nothing is selected. TabPress and ClosePet leave it unchanged, so the same pet
	/// stays selected across tab switches and reopening the screen.
	/// </summary>
	private int iSelectPet = -1;
	/// <summary>
	/// Once true, IsUnlock stops scanning the pets, and nothing here sets it back to false.
	/// </summary>
	private bool bUnlock = false;
	/// <summary>
	/// The number of growth requests still waiting for an answer. Enhance, awaken and compose
	/// ignore taps while it is above zero, so a second request cannot go out on top of the first.
	/// </summary>
	private int iLoading = 0;

	/// <summary>
	/// Holds the option selection and the auto mode for the extra-option reroll on this screen.
	/// </summary>
	private ExtraOptionReroll reroll = new ExtraOptionReroll();

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject goBadge;
	/// <summary>
	/// Lock cover on the main menu, shown while bUnlock is false.
	/// </summary>
	[SerializeField] private GameObject goMainLock;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private TextMeshProUGUI txtSelInfo;
	[SerializeField] private TextMeshProUGUI txtPreset;
	[SerializeField] private TextMeshProUGUI txtEfcAddCost;
	[SerializeField] private TextMeshProUGUI txtEnhanceCost;
	[SerializeField] private TextMeshProUGUI txtAwakenCost;
	/// <summary>
	/// One item per extra-option line. Its length limits how many lines ShowSelected shows and is
	/// passed to ExtraOptionReroll.GetChangable.
	/// </summary>
	[SerializeField] private EfcAddItem[] efcItems;
	[SerializeField] private EScrController escrPet;
	[SerializeField] private EScrController escrOption;
	[SerializeField] private IVPpRarityCheck ppRarityCheck;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	/// <summary>
	/// The panel starts hidden. The rarity popup is initialised before it is hidden, and every
	/// option item is initialised.
	/// </summary>
	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		if (ppRarityCheck != null) { ppRarityCheck.Init(); ppRarityCheck.gameObject.SetActive(false); }
		for (int i = 0; i < efcItems.Length; ++i) efcItems[i].Init();
	}

	/// <summary>
	/// Only an open panel is refreshed here; a closed one is localized again by TabPress when it
	/// opens.
	/// </summary>
	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(eSvType == TorbeLor.eItemType.petParts ? "pet_title" : "pet_spirit");
		// The preset number is shown 1-based: usePetPreset 0 shows as 1.
		txtPreset.text = FormatString.StringFormat(LocalizationText.GetText("preset_num"), DataHandler.PlayData.usePetPreset + 1);
		escrPet.Localize();
		ShowSelected();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	/// <summary>
	/// The pet menu opens once a pet is owned.
	/// </summary>
	public static void IsUnlock()
	{
		// If no pet is owned, or GetPets returns null, bUnlock stays false and the lock stays
		// shown.
		if (curMgr == null || curMgr.bUnlock) return;
		var pets = DataHandler.GetPets();
		if (pets != null)
		{
			foreach (var pair in pets) if (pair.Value.have) { curMgr.bUnlock = true; break; }
		}
		if (curMgr.goMainLock != null) curMgr.goMainLock.SetActive(!curMgr.bUnlock);
	}

	public static void SMovePet(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		// petSprit opens the spirit tab; every other move type opens the pet tab.
		curMgr.OpenPet(content == TorbeLor.eEventMoveType.petSprit ? 1 : 0);
	}

	public void OpenPet(int itab)
	{
		// There is no check for an already open panel, so opening again still runs TabPress and
		// reloads both lists.
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void ClosePet()
	{
		// Auto reroll is stopped before the panel is hidden, so its steps do not keep running
		// behind a closed screen.
		if (!IsOpen()) return;
		reroll.StopAuto(this);
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 pets, 1 pet spirits.
	/// </summary>
	public void TabPress(int itab)
	{
		// Ignored during auto reroll, so the tab and the pet being rerolled stay fixed.
		if (reroll.bAuto) return;
		// Any tab value other than 0 selects the spirit tab.
		eSvType = itab == 0 ? TorbeLor.eItemType.petParts : TorbeLor.eItemType.petSoul;
		SmallList<int> rows = new SmallList<int>();
		// The row count is the ceiling of the pet count divided by 4; 9 pets give rows 0, 1 and 2.
		// Each row item is its row index, which cells turn into ids with SGetPetId.
		for (int i = 0; i * I_Cols < GetPetIds().Count; ++i) rows.Add(i);
		escrPet.LoadDatas(rows);

		SmallList<int> options = new SmallList<int>();
		for (int i = 0; i < reroll.Count(); ++i) options.Add(i);
		escrOption.SetType(241);
		escrOption.LoadDatas(options);
		Localize();
	}

	public static TorbeLor.eItemType SGetSvType()	{ return curMgr != null ? curMgr.eSvType : TorbeLor.eItemType.petParts; }

	/// <summary>
	/// Builds a new list on each call. Sorting keeps grid positions stable whatever order the
	/// dictionary uses, and the list is empty when GetPets returns null.
	/// </summary>
	private static List<int> GetPetIds()
	{
		List<int> ids = new List<int>();
		var pets = DataHandler.GetPets();
		if (pets != null) ids.AddRange(pets.Keys);
		ids.Sort();
		return ids;
	}

	private void ShowSelected()
	{
		TorbeLor.dPet pet = iSelectPet < 0 ? null : DataHandler.GetPet(iSelectPet);
		// Both cost texts are cleared first, so they stay empty for an unowned pet, for no
		// selection, or when no awaken is possible.
		txtEnhanceCost.text = "";
		txtAwakenCost.text = "";
		if (pet == null) { txtSelName.text = ""; txtSelInfo.text = ""; SSetEfcAddCost(); return; }
		txtSelName.text = FormatString.GetGoodsName(241, iSelectPet);
		if (eSvType == TorbeLor.eItemType.petParts)
		{
			txtSelInfo.text = FormatString.TextLvPerMax(pet.level, DataHandler.GetPetMaxLv(iSelectPet));
			if (pet.have) txtEnhanceCost.text = FormatString.TextCntPer(DataHandler.Goods.pudding.ToString(), GetEnhancePrice(pet).ToString());
			if (pet.have && CanAwaken(pet))
				txtAwakenCost.text = FormatString.StringFormat("{0} {1} {2}", FormatString.StringFormat(LocalizationText.GetText("all_awakenopen"), pet.awaken + 1),
					FormatString.TextLv(DataHandler.GetPetAwakenNext(iSelectPet).maxLv), FormatString.TextCntPer(pet.count.ToString(), GetAwakenPrice(pet).ToString()));
		}
		else
		{
			// On the spirit tab, the count and compose cost are shown whether or not the pet is
			// owned.
			txtSelInfo.text = FormatString.StringFormat("x{0}", DataHandler.GetPetSpiritCount(iSelectPet));
			txtEnhanceCost.text = FormatString.TextCntPer(pet.count.ToString(), DataHandler.Const.petSpiritComposePrice.ToString());
		}
		for (int i = 0; i < efcItems.Length; ++i)
		{
			bool bopen = pet.extraEffects != null && i < pet.extraEffects.Length && i < pet.awaken - 1;
			efcItems[i].SetOpen(bopen);
			// -1 marks an item with no effect entry.
			efcItems[i].SetEffect(pet.extraEffects != null && i < pet.extraEffects.Length ? pet.extraEffects[i] : -1);
		}
		SSetEfcAddCost();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Pets and presets

	public static int SGetPetId(int row, int col)
	{
		// Returns -1 past the end, as for the empty cells of a last row that is not full. It does
		// not use curMgr.
		List<int> ids = GetPetIds();
		int index = row * I_Cols + col;
		return index < ids.Count ? ids[index] : -1;
	}

	public static bool SIsSelectPet(int id)	{ return curMgr != null && id >= 0 && curMgr.iSelectPet == id; }

	public static bool SIsSetPet(int id)	{ return id >= 0 && DataHandler.GetEquipedPetIndex(id) >= 0; }

	/// <summary>
	/// First tap selects the pet; a tap on the selected, owned pet puts it into the preset in use
	/// (or takes it out).
	/// </summary>
	public static void SSelectPet(int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetPetId(row, col);
		if (id < 0) return;
		// The new mark is cleared on every tap, on either tab.
		DataHandler.RemovePetNew(id);
		// Compared against the previous selection before iSelectPet is updated, so only a second
		// tap on the same pet in the pet tab toggles equip.
		if (curMgr.iSelectPet == id && curMgr.eSvType == TorbeLor.eItemType.petParts) curMgr.ToggleEquip(id);
		curMgr.iSelectPet = id;
		curMgr.escrPet.scroller.RefreshActiveCellViews();
		curMgr.ShowSelected();
		// The badge is recounted after the new mark is removed.
		SSetBadge();
	}

	public void OnBtnEquip()	{ if (iSelectPet >= 0) ToggleEquip(iSelectPet); }

	/// <summary>
	/// The pet comes out of the preset in use if it is set there; otherwise it goes into the first
	/// empty slot.
	/// </summary>
	private void ToggleEquip(int id)
	{
		TorbeLor.dPet pet = DataHandler.GetPet(id);
		if (pet == null || !pet.have) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }

		// Only the preset in use is edited.
		int ipreset = DataHandler.PlayData.usePetPreset;
		int[] slots = DataHandler.PlayData.petPresets[ipreset];
		int iset = DataHandler.GetEquipedPetIndex(id);
		if (iset >= 0)
		{
			// Clears the slot that holds the pet by writing -1 into it.
			DataHandler.EditPetPreset(ipreset, iset, -1);
		}
		else
		{
			// With slots {5, -1, -1}, iempty is 1; only indices 0 to 2 are searched.
			int iempty = System.Array.IndexOf(slots, -1, 0, 3);   // three pet slots count (DataHandler.CalcPetEquipExtra)
			if (iempty < 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("pet_slot_full"), 2f, 1); return; }
			DataHandler.EditPetPreset(ipreset, iempty, id);
		}
		ApplyPreset();
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public void OnBtnPreset(int ipreset)
	{
		// An out-of-range preset index is ignored.
		if (ipreset < 0 || ipreset >= DataHandler.PlayData.petPresets.Length) return;
		DataHandler.ChangePetPreset(ipreset);
		ApplyPreset();
		// Localize refreshes the preset number and the selected-pet panel for the new preset.
		Localize();
	}

	/// <summary>
	/// The equip extras are recalculated before StatRecalc, so the new stats include the new
	/// preset's extras.
	/// </summary>
	private void ApplyPreset()
	{
		DataHandler.PlayData.Save();
		BattleMgr.SSetPet(DataHandler.PlayData.usePetPreset);
		DataHandler.CalcPetEquipExtra(DataHandler.PlayData.usePetPreset);
		BattleMgr.StatRecalc();
		escrPet.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// The preset in use was changed elsewhere (preset popup): the list follows it.
	/// </summary>
	public static void SResetPreset()
	{
		// Only the view is refreshed; the preset data has already been changed and applied
		// elsewhere.
		if (curMgr == null) return;
		curMgr.escrPet.scroller.RefreshActiveCellViews();
		curMgr.txtPreset.text = FormatString.StringFormat(LocalizationText.GetText("preset_num"), DataHandler.PlayData.usePetPreset + 1);
	}

	public static void SSetBadge()
	{
		if (curMgr == null || curMgr.goBadge == null) return;
		curMgr.goBadge.SetActive(DataHandler.IsPetNewHave());
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Enhance, awaken and spirit compose

	private static int GetEnhancePrice(TorbeLor.dPet pet)	{ return I_EnhancePudding * pet.rarity * pet.level; }
	private static int GetAwakenPrice(TorbeLor.dPet pet)	{ return I_AwakenSpirits * pet.awaken; }

	/// <summary>
	/// Both limits apply: the pet's own maxAwaken and the number of entries in the awaken table.
	/// </summary>
	private static bool CanAwaken(TorbeLor.dPet pet)	{ return pet.awaken < pet.maxAwaken && pet.awaken < DataHandler.GetPetAwakens().Length; }

	/// <summary>
	/// Spirits compose into a spirit of the next rarity, so the top rarity has nothing to compose into.
	/// </summary>
	private static bool HasNextRarity(TorbeLor.dPet pet)
	{
		// Scans every pet; a rarity 2 pet can compose if any pet has rarity 3.
		foreach (var pair in DataHandler.GetPets()) if (pair.Value.rarity == pet.rarity + 1) return true;
		return false;
	}

	private TorbeLor.dPet GetOwnedPet()
	{
		TorbeLor.dPet pet = iSelectPet < 0 ? null : DataHandler.GetPet(iSelectPet);
		// Shows the not-owned toast and returns null for no selection or an unowned pet.
		if (pet == null || !pet.have) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return null; }
		return pet;
	}

	/// <summary>
	/// One level for pudding, up to the cap of the pet's awaken; the level total and, when the pet is
	/// in the preset in use, its effect are recalculated.
	/// </summary>
	public void OnBtnEnhance()
	{
		if (iLoading > 0 || reroll.bAuto) return;
		TorbeLor.dPet pet = GetOwnedPet();
		if (pet == null) return;
		// The level cap comes from the pet's current awaken, so a capped pet needs an awaken
		// before it can level further.
		if (pet.level >= DataHandler.GetPetMaxLv(iSelectPet)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlevel"), 2f, 1); return; }
		if (DataHandler.Goods.pudding < GetEnhancePrice(pet)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }

		TorbeLor.nIdLv req = new TorbeLor.nIdLv(iSelectPet);
		// Asks the server for exactly one level above the current one.
		req.lv = pet.level + 1;
		RequestGrow(ZenlaVia.UrlApi.PetEnhance, req, AEnhanceSucc, null);
	}

	private void AEnhanceSucc(TorbeLor.nPetReturn ret)
	{
		TorbeLor.nIdLvInfo row = ret.playPet[0];
		// The price is taken from the pet before LvUpPet, while it still has its old level, so it
		// matches the price checked and shown.
		DataHandler.SubPudding(GetEnhancePrice(DataHandler.GetPet(row.sid)));
		// The third argument tells whether the pet sits in a slot.
		DataHandler.LvUpPet(row.sid, row.lv, DataHandler.GetPetSlot(row.sid) >= 0);
		BattleMgr.StatRecalc();
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
	}

	/// <summary>
	/// The next awaken for the pet's own spirits: it raises the level cap (GetPetAwakenNext) and opens an
	/// extra-option line.
	/// </summary>
	public void OnBtnAwaken()
	{
		if (iLoading > 0 || reroll.bAuto) return;
		TorbeLor.dPet pet = GetOwnedPet();
		if (pet == null) return;
		if (!CanAwaken(pet)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlevel"), 2f, 1); return; }
		if (pet.count < GetAwakenPrice(pet)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }

		TorbeLor.nIdLv req = new TorbeLor.nIdLv(iSelectPet);
		// Asks for exactly one awaken above the current one.
		req.lv = pet.awaken + 1;
		RequestGrow(ZenlaVia.UrlApi.PetAwaken, req, AAwakenSucc, null);
	}

	private void AAwakenSucc(TorbeLor.nPetReturn ret)
	{
		TorbeLor.nIdLvInfo row = ret.playPet[0];
		// The awaken and the spirit count come from the answer rather than being subtracted here.
		DataHandler.AwakenPet(row.sid, row.awaken, row.cnt);
		// Recalculated because the awaken can open another extra-option line.
		DataHandler.CalcPetEquipExtra(DataHandler.PlayData.usePetPreset);
		BattleMgr.StatRecalc();
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
	}

	/// <summary>
	/// One compose of the selected pet's spirits: Const.petSpiritComposePrice of them make one spirit
	/// of the next rarity.
	/// </summary>
	public void OnBtnCompose()
	{
		// Ownership is not required; only the spirit count and a higher rarity matter.
		if (iLoading > 0 || reroll.bAuto || iSelectPet < 0) return;
		TorbeLor.dPet pet = DataHandler.GetPet(iSelectPet);
		if (pet == null) return;
		if (!HasNextRarity(pet)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_maxlevel"), 2f, 1); return; }
		if (pet.count < DataHandler.Const.petSpiritComposePrice) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		Compose(ZenlaVia.UrlApi.PetSpiritCompose, new TorbeLor.nIdCnt(iSelectPet, 1), new[] { iSelectPet }, new[] { 1 });
	}

	/// <summary>
	/// The rarity popup, with the rarities chosen last time (Global.ES3_PetSpiritRarity); yes composes
	/// every spirit of those rarities.
	/// </summary>
	public void OnBtnComposeAll()
	{
		if (iLoading > 0 || reroll.bAuto) return;
		// The rarity flags saved last time, with Normal as the default.
		TorbeLor.fRangeRarity rarities = (TorbeLor.fRangeRarity)ES3.Load<int>(Global.ES3_PetSpiritRarity, (int)TorbeLor.fRangeRarity.Normal);
		// The popup shows the selected pet's spirits, or the first grid pet's when nothing is
		// selected.
		int ishow = iSelectPet >= 0 ? iSelectPet : SGetPetId(0, 0);
		ppRarityCheck.Open(new TorbeLor.nGoods(242, ishow, DataHandler.GetPetSpiritCount(ishow)), rarities, ToggleRarity, ComposeAll, null,
			LocalizationText.GetText("pet_compose"), LocalizationText.GetText("pet_compose_desc"));
		ppRarityCheck.SetBtnYes(DataHandler.IsPetSpiritComposable(rarities));
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	private void ToggleRarity()
	{
		TorbeLor.fRangeRarity rarities = ppRarityCheck.GetPopupRarityCheck();
		// Saved on every toggle, so ComposeAll and the next popup read the same choice.
		ES3.Save<int>(Global.ES3_PetSpiritRarity, (int)rarities);
		ppRarityCheck.SetBtnYes(DataHandler.IsPetSpiritComposable(rarities));
	}

	private void ComposeAll()
	{
		// Reads back the flags that ToggleRarity saved.
		TorbeLor.fRangeRarity rarities = (TorbeLor.fRangeRarity)ES3.Load<int>(Global.ES3_PetSpiritRarity, (int)TorbeLor.fRangeRarity.Normal);
		int iprice = DataHandler.Const.petSpiritComposePrice;
		List<int> sids = new List<int>();
		List<int> cnts = new List<int>();
		if (DataHandler.IsPetSpiritComposable(rarities))
		{
			foreach (int id in GetPetIds())
			{
				TorbeLor.dPet pet = DataHandler.GetPet(id);
				// Rarity r maps to bit r-1, so rarity 3 tests flag 4. A pet is skipped when its
				// rarity is not chosen, when it has the top rarity, or when it has fewer spirits
				// than one compose needs.
				if (!rarities.HasFlag((TorbeLor.fRangeRarity)(1 << (pet.rarity - 1))) || !HasNextRarity(pet) || pet.count < iprice) continue;
				sids.Add(id);
				// Counts whole composes only: 25 spirits at a price of 10 gives 2 composes and
				// leaves 5.
				cnts.Add(pet.count / iprice);
			}
		}
		if (sids.Count == 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		Compose(ZenlaVia.UrlApi.PetSpiritComposeAll, new TorbeLor.nIdCnts(sids.ToArray(), cnts.ToArray()), sids.ToArray(), cnts.ToArray());
	}

	/// <summary>
	/// The spirits are taken at once and given back if the request fails; the answer's rows replace the
	/// counts (UpdatePetsPlay) and each compose counts for the quests.
	/// </summary>
	private void Compose(string path, object req, int[] sids, int[] cnts)
	{
		int iprice = DataHandler.Const.petSpiritComposePrice;
		int itotal = 0;
		// The spirits are taken before sending. Counts of 2 and 3 at a price of 10 take 20 and 30
		// spirits, and itotal becomes 5.
		for (int i = 0; i < sids.Length; ++i) { DataHandler.SubPetSpirit(sids[i], cnts[i] * iprice); itotal += cnts[i]; }
		RequestGrow(path, req, ret =>
		{
			// The server rows overwrite the counts that were subtracted locally.
			DataHandler.UpdatePetsPlay(ret.playPet);
			DataHandler.AddRecord(TorbeLor.eCondition.PetspiritCompose, itotal);
			GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("pet_compose"));
		}, () =>
		{
			// The undo gives back exactly what was taken before sending.
			for (int i = 0; i < sids.Length; ++i) DataHandler.AddPetSpirit(sids[i], cnts[i] * iprice);
		});
	}

	/// <summary>
	/// Each call adds one to iLoading and holds the cover camera, and both callbacks release them.
	/// Enhance and awaken pass no undo because they take nothing beforehand.
	/// </summary>
	private void RequestGrow(string path, object req, System.Action<TorbeLor.nPetReturn> succ, System.Action undo)
	{
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(path), typeof(TorbeLor.nPetReturn), (result, request) =>
		{
			CoverCamera.Release();
			--iLoading;
			TorbeLor.nPetReturn ret = result as TorbeLor.nPetReturn;
			// An answer without any pet row counts as a failure: the undo runs and the fail toast
			// shows.
			if (ret == null || ret.playPet == null || ret.playPet.Length == 0)
			{
				if (undo != null) undo();
				GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
				return;
			}
			succ(ret);
			// The grid and the panel are refreshed after succ has updated the data.
			escrPet.scroller.RefreshActiveCellViews();
			ShowSelected();
		}, (error, request) =>
		{
			CoverCamera.Release();
			--iLoading;
			if (undo != null) undo();
			GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
		}, req);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Extra options

	private TorbeLor.dPet GetSelectedPet()
	{
		if (iSelectPet < 0) return null;
		TorbeLor.dPet pet = DataHandler.GetPet(iSelectPet);
		// Returns null unless the pet is owned, has extras and has an awaken of at least 2, since
		// awaken 1 opens no line.
		if (pet == null || !pet.have || pet.extraEffects == null || pet.awaken <= 1) return null;
		return pet;
	}

	// Extra lines count from awaken 2 on (DataHandler.CalcPetEquipExtra).
	private bool[] GetChangable(TorbeLor.dPet pet)	{ return ExtraOptionReroll.GetChangable(pet.extraEffects.Length, pet.awaken - 1, efcItems); }

	/// <summary>
	/// Counts locked lines among the open ones; the cost depends on this count.
	/// </summary>
	private int GetLockedCount(TorbeLor.dPet pet)	{ return ExtraOptionReroll.CountLocked(GetChangable(pet), pet.awaken - 1); }

	public static void SSetEfcAddCost()
	{
		if (curMgr == null) return;
		TorbeLor.dPet pet = curMgr.GetSelectedPet();
		// Shows "-" when the selected pet has no line that can be rerolled.
		curMgr.txtEfcAddCost.text = pet == null ? "-" : ExtraOptionReroll.GetCost(curMgr.GetLockedCount(pet), DataHandler.Const.petExtraChangeStonePrice).ToString();
	}

	public void OnBtnEfcAdd()
	{
		if (reroll.bAuto) return;
		// Either failure, no pet that can be rerolled or not enough to pay, shows the same
		// lack-goods toast.
		if (!RerollOnce()) GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}

	/// <summary>
	/// Also passed to StartAuto as its step. It returns false without paying when there is no pet
	/// or the price cannot be paid.
	/// </summary>
	private bool RerollOnce()
	{
		TorbeLor.dPet pet = GetSelectedPet();
		if (pet == null) return false;
		int ilocked = GetLockedCount(pet);
		int iprice = DataHandler.Const.petExtraChangeStonePrice;
		if (!ExtraOptionReroll.CanPay(ilocked, iprice)) return false;
		ExtraOptionReroll.Pay(ilocked, iprice);
		int id = iSelectPet;
		// Kept so Send gets the lines as they were before this reroll.
		int[] before = pet.extraEffects;
		bool[] changable = GetChangable(pet);
		SetPetExtras(id, ExtraOptionReroll.Reroll(before, changable));
		// The id is captured, so the callback changes the pet that was rerolled even if the
		// selection has moved on since.
		reroll.Send(ZenlaVia.UrlApi.PetEfcAdd, id, before, pet.extraEffects, changable, ExtraOptionReroll.GetCost(ilocked, iprice), extras => SetPetExtras(id, extras));
		SoundMgr.PlaySfx(SoundName.ReinforceSuccess);
		return true;
	}

	private void SetPetExtras(int id, int[] extras)
	{
		// Extras and stats are recalculated before the panel is redrawn with the new lines.
		DataHandler.ChangePetExtras(id, extras);
		DataHandler.CalcPetEquipExtra(DataHandler.PlayData.usePetPreset);
		BattleMgr.StatRecalc();
		ShowSelected();
	}

	public void OnBtnEfcAddAuto()
	{
		// The same button starts auto mode and stops it.
		if (reroll.bAuto) { reroll.StopAuto(this); return; }
		if (!reroll.HasSelected() || GetSelectedPet() == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_select_option"), 2f, 1); return; }
		// The lambdas read the selected pet again on each call rather than keeping this pet's
		// arrays.
		reroll.StartAuto(this, () => GetSelectedPet()?.extraEffects, () => GetChangable(GetSelectedPet()), RerollOnce);
	}

	public static bool GetEfcAddAuto()	{ return curMgr != null && curMgr.reroll.bAuto; }
	/// <summary>
	/// These accessors serve the option list cells and return defaults when there is no manager.
	/// </summary>
	public static eEffectType SGetEfcAddAutoType(int index)	{ return curMgr != null ? curMgr.reroll.GetEffectType(index) : eEffectType.None; }
	public static bool SGetEfcAddAutoSelect(int index)	{ return curMgr != null && curMgr.reroll.IsSelected(index); }
	public static void SToggleSelect(int index, bool bselect)	{ if (curMgr != null) curMgr.reroll.Toggle(index, bselect); }
}
