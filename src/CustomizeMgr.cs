using System.Collections.Generic;
using EnhancedUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Customize screen: outfit and weapon-skin sets and the hair/top/eye colour lists; selection, wearing an owned costume or colour (PlayData costume), and the character skeleton it dresses.
/// </summary>
public class CustomizeMgr : MonoBehaviour
{
	private static CustomizeMgr curMgr;

	// Colours per colour-list row.
	private const int I_ColorCols = 5;
	// Tabs: 0 outfits, 1 weapon skins, 2 hair, 3 top, 4 eye colours.
	private const int I_TabColorFirst = 2;

	private static Spine.Skeleton skeleton = null;

	private int iTab = 0;
	private int[] iSelectCostumes = { -1, -1 };
	private int[] iSelectColors = { -1, -1, -1 };
	private List<int>[] listColors = { new List<int>(), new List<int>(), new List<int>() };

	[SerializeField] private GameObject goPanel;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtSelName;
	[SerializeField] private EScrController escrCostume;
	[SerializeField] private EScrController escrColor;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("customize_tab", iTab.ToString()));
		escrCostume.Localize();
		escrColor.Localize();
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
		if (cset == null || col < 0 || col >= cset.set.Length || cset.set[col] < 0) return;
		int id = cset.set[col];

		if (curMgr.iSelectCostumes[itype] == id)
		{
			bool bhave = itype == 0 ? DataHandler.IsCosClothHave(id) : DataHandler.IsCosWeaponHave(id);
			if (!bhave) { GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nothave"), 2f, 1); return; }
			if (itype == 0) DataHandler.PlayCostume.outfitId = id;
			else DataHandler.PlayCostume.weaponId = id;
			BattleMgr.SSetCharCostume();
		}
		curMgr.iSelectCostumes[itype] = id;
		curMgr.txtSelName.text = FormatString.GetGoodsName(itype == 0 ? 421 : 422, id);
		curMgr.escrCostume.scroller.RefreshActiveCellViews();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Colours (type 0 hair, 1 top, 2 eye)

	private void BuildColorList(int itype)
	{
		listColors[itype].Clear();
		var counts = DataHandler.GetColorCounts();
		if (counts == null) return;
		foreach (var pair in counts[itype])
		{
			if (pair.Value > 0 || DataHandler.IsColorInSlot(itype, pair.Key)) listColors[itype].Add(pair.Key);
		}
		listColors[itype].Sort();
	}

	public static int SGetColorId(int itype, int row, int col)
	{
		if (curMgr == null || itype < 0 || itype > 2) return -1;
		int index = row * I_ColorCols + col;
		return index < curMgr.listColors[itype].Count ? curMgr.listColors[itype][index] : -1;
	}

	public static bool SIsSelectColor(int itype, int id)	{ return curMgr != null && itype >= 0 && itype <= 2 && id >= 0 && curMgr.iSelectColors[itype] == id; }

	/// <summary>
	/// First tap selects the colour; a tap on the selected one dyes that part with it.
	/// </summary>
	public static void SSelectColor(int itype, int row, int col)
	{
		if (curMgr == null) return;
		int id = SGetColorId(itype, row, col);
		if (id < 0) return;
		if (curMgr.iSelectColors[itype] == id)
		{
			switch (itype)
			{
				case 0: DataHandler.PlayCostume.hairColor = id; break;
				case 1: DataHandler.PlayCostume.topColor = id; break;
				case 2: DataHandler.PlayCostume.eyeColor = id; break;
			}
			BattleMgr.SSetCharCostume();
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
		curMgr.BuildColorList(itype);
		if (curMgr.IsOpen() && curMgr.iTab == itype + I_TabColorFirst) curMgr.TabPress(curMgr.iTab);
	}
}
