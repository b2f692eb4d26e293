/*
 * Drives the customize screen. TabPress fills one scroller with costume set rows (tabs 0 and 1) or
 * the other with rows of colour ids (tabs 2 to 4), and the cells call the static select methods. A
 * first tap on a cell only selects it; a second tap on the same cell sends a wear or dye request.
 * Server requests go through the iLoading gate and a CoverCamera.Hold, which the success handler
 * or ACostumeFail releases. Success handlers write the returned state into DataHandler, then
 * refresh the scrollers and the palette line.
 */
using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Customize screen: outfit and weapon-skin sets and the hair/top/eye colour lists; selection, wearing an owned costume or a palette colour (costume/outfit, costume/weapon, costume/color), the palette slots (costume/slot, costume/palette), colour compose (costume/compose), and the character skeleton it dresses.
/// </summary>
public class CustomizeMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The static methods do nothing while it is null.
	/// </summary>
	private static CustomizeMgr curMgr;

	// Colours per colour-list row.
	private const int I_ColorCols = 5;
	// Tabs: 0 outfits, 1 weapon skins, 2 hair, 3 top, 4 eye colours.
	private const int I_TabColorFirst = 2;
	// Per colour type: the goods type DataHandler.AddGoods files under it, and its requests.
	private static readonly int[] I_ColorGoods = { TorbeLor.eRewardType.PRO_TYPE_COLOR_EYE, TorbeLor.eRewardType.PRO_TYPE_COLOR_SKIN, TorbeLor.eRewardType.PRO_TYPE_COLOR_HAIR };
	/// <summary>
	/// Indexed by colour type (0 hair, 1 top, 2 eye), in the same order as S_PalettePaths and
	/// S_ComposePaths.
	/// </summary>
	private static readonly string[] S_SlotPaths = { ZenlaVia.UrlApi.ColorPaletteOpenHair, ZenlaVia.UrlApi.ColorPaletteOpenTop, ZenlaVia.UrlApi.ColorPaletteOpenEye };
	private static readonly string[] S_PalettePaths = { ZenlaVia.UrlApi.ColorPaletteHair, ZenlaVia.UrlApi.ColorPaletteTop, ZenlaVia.UrlApi.ColorPaletteEye };
	private static readonly string[] S_ComposePaths = { ZenlaVia.UrlApi.ColorComposeHair, ZenlaVia.UrlApi.ColorComposeTop, ZenlaVia.UrlApi.ColorComposeEye };

	/// <summary>
	/// Static, so it outlives the instance. SInitSkin is its only setter.
	/// </summary>
	private static Spine.Skeleton skeleton = null;

	private int iTab = 0;
	/// <summary>
	/// Non-zero while a request is in flight. Request paths refuse to start another until the
	/// handlers bring it back to 0.
	/// </summary>
	private int iLoading = 0;
	/// <summary>
	/// Selected costume id per costume type (0 outfit, 1 weapon), or -1 when none is selected.
	/// </summary>
	private int[] iSelectCostumes = { -1, -1 };
	/// <summary>
	/// Selected colour id per colour type, or -1 when none is selected.
	/// </summary>
	private int[] iSelectColors = { -1, -1, -1 };
	/// <summary>
	/// Shown colour ids per colour type, in ascending order; the colour scroller reads them five to
	/// a row.
	/// </summary>
	private List<int>[] listColors = { new List<int>(), new List<int>(), new List<int>() };

	[SerializeField] private GameObject goPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private EScrController escrCostume;
	[SerializeField] private EScrController escrColor;
	[SerializeField] private TextMeshProUGUI txtPalette;
	[SerializeField] private IVPpItemsUseTo ppItemsUseTo;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
		// Init runs before the popup is hidden, so the popup is ready when OnBtnCompose opens it.
		if (ppItemsUseTo != null) { ppItemsUseTo.Init(); ppItemsUseTo.gameObject.SetActive(false); }
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		// The title key depends on iTab, which is why TabPress localizes only after switching
		// tabs.
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("customize_tab", iTab.ToString()));
		escrCostume.Localize();
		escrColor.Localize();
		SetPaletteUi();
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	/// <summary>
	/// Keeps the character skeleton the customize screen dresses and puts it in its setup pose.
	/// </summary>
	public static void SInitSkin(Spine.Skeleton skel)
	{
		skeleton = skel;
		if (skeleton != null) skeleton.SetSlotsToSetupPose();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public void OpenCustomize(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseCustomize()
	{
		if (!IsOpen()) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public void TabPress(int itab)
	{
		iTab = itab;
		SmallList<int> rows = new SmallList<int>();
		if (itab < I_TabColorFirst)
		{
			// Rows carry the set keys in ascending order. A cell passes that key back as the row
			// argument of SSelectCostume.
			var sets = itab == 0 ? DataHandler.GetCosClothSets() : DataHandler.GetCosWeaponSets();
			List<int> keys = new List<int>(sets.Keys);
			keys.Sort();
			for (int i = 0; i < keys.Count; ++i) rows.Add(keys[i]);
			escrCostume.SetType(itab);
			escrCostume.LoadDatas(rows);
		}
		else
		{
			int itype = itab - I_TabColorFirst;
			BuildColorList(itype);
			// One row per started group of five: 12 colours give rows 0, 1 and 2, because 0, 5 and
			// 10 are below 12.
			for (int i = 0; i * I_ColorCols < listColors[itype].Count; ++i) rows.Add(i);
			escrColor.SetType(itype);
			escrColor.LoadDatas(rows);
		}
		Localize();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Costumes

	public static bool SIsSelectCostume(int itype, int id)	{ return curMgr != null && itype >= 0 && itype < 2 && id >= 0 && curMgr.iSelectCostumes[itype] == id; }

	/// <summary>
	/// First tap selects the costume of the set row; a tap on the selected, owned one wears it.
	/// </summary>
	public static void SSelectCostume(int itype, int row, int col)
	{
		if (curMgr == null) return;
		TorbeLor.dCostumeSet cset = itype == 0 ? DataHandler.GetCosClothSet(row) : DataHandler.GetCosWeaponSet(row);
		// Ignores taps outside the set and negative set entries.
		if (cset == null || col < 0 || col >= cset.set.Length || cset.set[col] < 0) return;
		int id = itype == 0 ? DataHandler.GetCosClothId(row, col) : DataHandler.GetCosWeaponId(row, col);

		// Second tap on the selected costume: the costume is worn if owned; otherwise a toast
		// shows and the method returns before reselecting.
		if (curMgr.iSelectCostumes[itype] == id)
		{
			bool bhave = itype == 0 ? DataHandler.IsCosClothHave(id) : DataHandler.IsCosWeaponHave(id);
			if (!bhave) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
			curMgr.RequestCostume(ZenlaVia.UrlApi.GetUrl(itype == 0 ? ZenlaVia.UrlApi.CosClothEquip : ZenlaVia.UrlApi.CosWeaponEquip), new TorbeLor.nIdCnt(id));
		}
		// Also runs after a wear request is sent; the id is the same, so the selection does not
		// change.
		curMgr.iSelectCostumes[itype] = id;
		curMgr.txtSelName.text = FormatString.GetGoodsName(itype == 0 ? 421 : 422, id);
		curMgr.escrCostume.scroller.RefreshActiveCellViews();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Colours (type 0 hair, 1 top, 2 eye)

	private void BuildColorList(int itype)
	{
		listColors[itype].Clear();
		// Null counts leave the list empty.
		var counts = DataHandler.GetColorCounts();
		if (counts == null) return;
		foreach (var pair in counts[itype])
		{
			// A colour is listed while any copy remains or while it sits in a palette slot. A
			// colour whose copies all went into slots therefore stays selectable for dyeing.
			if (pair.Value > 0 || DataHandler.IsColorInSlot(itype, pair.Key)) listColors[itype].Add(pair.Key);
		}
		listColors[itype].Sort();
	}

	public static int SGetColorId(int itype, int row, int col)
	{
		if (curMgr == null || itype < 0 || itype > 2) return -1;
		// Row-major order: row 2, col 3 gives index 13. An index past the list, as in a
		// part-filled last row, gives -1.
		int index = row * I_ColorCols + col;
		return index < curMgr.listColors[itype].Count ? curMgr.listColors[itype][index] : -1;
	}

	public static bool SIsSelectColor(int itype, int id)	{ return curMgr != null && itype >= 0 && itype <= 2 && id >= 0 && curMgr.iSelectColors[itype] == id; }

	/// <summary>
	/// First tap selects the colour; a tap on the selected one dyes that part with it, when it is in
	/// an open palette slot.
	/// </summary>
	public static void SSelectColor(int itype, int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetColorId(itype, row, col);
		if (id < 0) return;
		if (curMgr.iSelectColors[itype] == id)
		{
			// Dyeing needs the colour to be in a palette slot. The request carries slot -1.
			if (!DataHandler.IsColorInSlot(itype, id)) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
			curMgr.RequestCostume(ZenlaVia.UrlApi.GetUrl(ZenlaVia.UrlApi.ColorSet), new TorbeLor.nColorPost(itype, -1, id));
		}
		curMgr.iSelectColors[itype] = id;
		curMgr.txtSelName.text = LocalizationText.GetText(FormatString.CombineAllString("color", id.ToString()));
		curMgr.escrColor.scroller.RefreshActiveCellViews();
	}

	/// <summary>
	/// A colour count changed: the list of that colour type is rebuilt when shown.
	/// </summary>
	public static void SSetUpdateColor(int itype)
	{
		if (curMgr == null || itype < 0 || itype > 2) return;
		// The list is rebuilt even when hidden. The scroller rows are reloaded only when that
		// colour type's tab is the one shown.
		curMgr.BuildColorList(itype);
		if (curMgr.IsOpen() && curMgr.iTab == itype + I_TabColorFirst) curMgr.TabPress(curMgr.iTab);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Wear (costume/outfit, costume/weapon, costume/color)

	private void RequestCostume(string url, object data)
	{
		// Only one request at a time: a tap while one is pending is ignored without feedback.
		if (iLoading > 0) return;
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, url, typeof(TorbeLor.nCostumeReturn), AWearSucc, ACostumeFail, data, true, true, -1);
	}

	private void AWearSucc(object result, object request)
	{
		CoverCamera.Release();
		// Decremented before the null check, so when this calls ACostumeFail its guard sees 0 and
		// does not release the cover a second time.
		--iLoading;
		TorbeLor.nCostumeReturn ret = result as TorbeLor.nCostumeReturn;
		if (ret == null || ret.playCostumeInfo == null) { ACostumeFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request); return; }

		TorbeLor.cPlayCostume cos = ret.playCostumeInfo;
		// Applies the full costume state returned by the server, not only the item just requested.
		// BattleMgr then redresses the character.
		DataHandler.ChangeCustomize(cos.outfitId, cos.weaponId, cos.hairColor, cos.topColor, cos.eyeColor);
		BattleMgr.SSetCharCostume();
		GameUIMgr.SOpenToast(LocalizationText.GetText("all_equiping"), 2f, 1);
		escrCostume.scroller.RefreshActiveCellViews();
		escrColor.scroller.RefreshActiveCellViews();
		SetPaletteUi();
	}

	private void ACostumeFail(ZenlaVia.SvError error, object request)
	{
		// Guarded because AWearSucc calls this after it has already released and decremented. A
		// plain request failure arrives with iLoading still above 0.
		if (iLoading > 0)
		{
			CoverCamera.Release();
			--iLoading;
		}
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1);
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Palette (costume/slot/{part}, costume/palette/{part})

	private int ColorTab()	{ return iTab >= I_TabColorFirst ? iTab - I_TabColorFirst : -1; }

	/// <summary>
	/// The palette slots of the shown colour type: the first locked slot opens for dia; an open one
	/// takes one copy of the selected colour.
	/// </summary>
	public void OnBtnPaletteSlot(int index)
	{
		int itype = ColorTab();
		if (itype < 0 || iLoading > 0 || index < 0 || index >= DataHandler.Const.colorSlotMax) return;
		int iopen = DataHandler.PlayCostume.paletteOpens[itype];
		// Only the first locked slot can be bought. With 2 slots open, slot 2 sends an open
		// request and slot 3 is ignored.
		if (index >= iopen)
		{
			if (index > iopen) return;
			// Dia is checked locally before sending; ASlotOpenSucc takes the new currency from the
			// reply.
			if (DataHandler.Dia < DataHandler.Const.colorSlotPrice) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
			++iLoading;
			CoverCamera.Hold();
			SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(S_SlotPaths[itype]), typeof(TorbeLor.nCostumeReturn), ASlotOpenSucc, ACostumeFail, new TorbeLor.nColorPost(itype, index, -1), true, true, -1);
			return;
		}
		int id = iSelectColors[itype];
		// Filling an open slot needs a selected colour with at least one copy owned.
		if (id < 0 || DataHandler.GetColorCount(itype, id) <= 0) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(S_PalettePaths[itype]), typeof(TorbeLor.nCostumeReturn), APaletteSucc, ACostumeFail, new TorbeLor.nColorPost(itype, index, id), true, true, -1);
	}

	private void ASlotOpenSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nCostumeReturn ret = result as TorbeLor.nCostumeReturn;
		TorbeLor.nColorPost req = request as TorbeLor.nColorPost;
		if (ret == null || req == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }

		// Which colour type gains a slot is taken from the request that was sent; the reply
		// supplies only the currency.
		DataHandler.OpenSlotColor(req.colorType);
		DataHandler.SetGoods(ret.playCurrency);
		SetPaletteUi();
	}

	private void APaletteSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nCostumeReturn ret = result as TorbeLor.nCostumeReturn;
		TorbeLor.nColorPost req = request as TorbeLor.nColorPost;
		if (ret == null || req == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }

		// Records the colour in the slot, then rebuilds the colour list, because its counts and
		// slot membership decide what is listed.
		DataHandler.ChangeSlotColor(req.colorType, req.slot, req.colorId);
		SSetUpdateColor(req.colorType);
		SetPaletteUi();
	}

	/// <summary>
	/// The open slots of the shown colour type with their colours ("-" empty, the worn one marked),
	/// then open/max.
	/// </summary>
	private void SetPaletteUi()
	{
		int itype = ColorTab();
		txtPalette.gameObject.SetActive(itype >= 0);
		if (itype < 0) return;
		int iopen = DataHandler.PlayCostume.paletteOpens[itype];
		// The colour this part currently wears, used to mark its slot.
		int iworn = itype == 0 ? DataHandler.PlayCostume.hairColor : itype == 1 ? DataHandler.PlayCostume.topColor : DataHandler.PlayCostume.eyeColor;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < iopen; ++i)
		{
			int id = DataHandler.PlayCostume.paletteSlots[itype][i];
			if (i > 0) sb.Append(" | ");
			// An id of 0 or less is an empty slot and shows "-".
			sb.Append(id > 0 ? LocalizationText.GetText(FormatString.CombineAllString("color", id.ToString())) : "-");
			if (id > 0 && id == iworn) sb.Append(" (").Append(LocalizationText.GetText("all_equiping")).Append(")");
		}
		sb.Append("  ");
		// Ends with the open/max slot count, formatted by FormatString.TextCntPer.
		sb.Append(FormatString.TextCntPer(iopen.ToString(), DataHandler.Const.colorSlotMax.ToString()));
		txtPalette.text = sb.ToString();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Compose (costume/compose/{part}): Const.colorComposeCount copies of a colour make one of the next

	private static int NextColor(int id)
	{
		// Takes all colour ids in ascending order; the next one wraps to the first. With keys 1,
		// 2, 5, id 2 gives 5 and id 5 gives 1. An id not in the list gives IndexOf -1, and so the
		// first key.
		List<int> keys = new List<int>(DataHandler.GetColors().Keys);
		keys.Sort();
		int index = keys.IndexOf(id);
		return keys[(index + 1) % keys.Count];
	}

	/// <summary>
	/// Opens the compose popup for the selected colour of the shown colour type.
	/// </summary>
	public void OnBtnCompose()
	{
		int itype = ColorTab();
		if (itype < 0 || iLoading > 0 || iSelectColors[itype] < 0) return;
		int id = iSelectColors[itype];
		int ineed = DataHandler.Const.colorComposeCount;
		// The popup shows Const.colorComposeCount copies of the selected colour as the cost and
		// one copy of NextColor as the reward. ComposeColor runs on confirm.
		ppItemsUseTo.Open(new TorbeLor.nGoods[] { new TorbeLor.nGoods(I_ColorGoods[itype], id, ineed) }, new TorbeLor.nGoods(I_ColorGoods[itype], NextColor(id), 1),
			ComposeColor, null, LocalizationText.GetText("customize_tab2"));
		// Passes the owned and needed counts of that colour to the popup.
		ppItemsUseTo.SetCount(new int[] { DataHandler.GetColorCount(itype, id) }, new int[] { ineed });
	}

	private void ComposeColor()
	{
		int itype = ColorTab();
		if (itype < 0 || iLoading > 0) return;
		int id = iSelectColors[itype];
		// Checks the count again at confirm time; the popup only displayed it and does not enforce
		// it.
		if (id < 0 || DataHandler.GetColorCount(itype, id) < DataHandler.Const.colorComposeCount) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1); return; }
		++iLoading;
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(S_ComposePaths[itype]), typeof(TorbeLor.nCostumeReturn), AComposeSucc, ACostumeFail, new TorbeLor.nColorPost(itype, -1, id), true, true, -1);
	}

	private void AComposeSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nCostumeReturn ret = result as TorbeLor.nCostumeReturn;
		TorbeLor.nColorPost req = request as TorbeLor.nColorPost;
		if (ret == null || req == null) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_fail"), 2f, 1); return; }

		// Removes the spent copies locally, then adds the reward goods from the reply through
		// AddGoods.
		DataHandler.SubColor(req.colorType, req.colorId, DataHandler.Const.colorComposeCount);
		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		// Rebuilds the colour list, so a colour that is used up drops out and the composed one
		// appears.
		SSetUpdateColor(req.colorType);
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("customize_tab2"));
	}
}
