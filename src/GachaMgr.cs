using TMPro;
using UnityEngine;

/// <summary>
/// Summon screen: weapon, armor, accessory and treasure tabs; a summon of 1/10/30 is rolled by the server (gacha/{kind}/{count}) and its goods are added and shown.
/// </summary>
public class GachaMgr : MonoBehaviour
{
	private static GachaMgr curMgr;

	private static readonly string[] S_Paths = { "gacha/weapon/", "gacha/armor/", "gacha/acc/", "gacha/treasure/" };
	private static readonly int[] I_Counts = { 1, 10, 30 };

	private int iTab = 0;
	private int iLoading = 0;

	[SerializeField] private GameObject goPanel;
	[SerializeField] private GameObject[] goTabs;
	[SerializeField] private TextMeshProUGUI txtTitle;
	[SerializeField] private TextMeshProUGUI txtLevel;

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake()	{ curMgr = this; }

	private void Start()
	{
		if (goPanel != null) goPanel.SetActive(false);
	}

	public static void SReLocalize()	{ if (curMgr != null && curMgr.IsOpen()) curMgr.Localize(); }
	private void Localize()
	{
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("summon_tab", iTab.ToString()));
		int ilevel = 1;
		switch (iTab)
		{
			case 0: ilevel = DataHandler.PlayData.gachaWeaponLv; break;
			case 1: ilevel = DataHandler.PlayData.gachaArmorLv; break;
			case 2: ilevel = DataHandler.PlayData.gachaAccLv; break;
		}
		txtLevel.text = iTab < 3 ? FormatString.TextLv(ilevel) : "";
	}

	private bool IsOpen()	{ return goPanel != null && goPanel.activeSelf; }

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Screen

	public static void SMoveGacha(TorbeLor.eEventMoveType content)
	{
		if (curMgr == null) return;
		switch (content)
		{
			case TorbeLor.eEventMoveType.SummonWeapon:		curMgr.OpenGacha(0); break;
			case TorbeLor.eEventMoveType.SummonArmor:		curMgr.OpenGacha(1); break;
			case TorbeLor.eEventMoveType.SummonAcc:			curMgr.OpenGacha(2); break;
			case TorbeLor.eEventMoveType.SummonTreasure:	curMgr.OpenGacha(3); break;
		}
	}

	public void OpenGacha(int itab)
	{
		goPanel.SetActive(true);
		SoundMgr.PlaySfx(SoundName.BtnPress);
		TabPress(itab);
	}

	public void CloseGacha()
	{
		if (!IsOpen() || iLoading > 0) return;
		goPanel.SetActive(false);
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	/// <summary>
	/// 0 weapons, 1 armor, 2 accessories, 3 treasures.
	/// </summary>
	public void TabPress(int itab)
	{
		iTab = Mathf.Clamp(itab, 0, S_Paths.Length - 1);
		for (int i = 0; i < goTabs.Length; ++i) goTabs[i].SetActive(i == iTab);
		Localize();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	// Summon

	/// <summary>
	/// Summons 1, 10 or 30 (index 0..2) of the current tab.
	/// </summary>
	public void OnBtnSummon(int index)
	{
		if (iLoading > 0) return;
		++iLoading;
		int icount = I_Counts[Mathf.Clamp(index, 0, I_Counts.Length - 1)];
		CoverCamera.Hold();
		SvConnectManager.Instance.RequestSvPost(true, 0, ZenlaVia.UrlApi.GetUrl(FormatString.CombineAllString(S_Paths[iTab], icount.ToString())), typeof(TorbeLor.nGoodsGet), ASummonSucc, ASummonFail, new TorbeLor.nIdCnt(iTab, icount), true, true, -1);
	}

	private void ASummonSucc(object result, object request)
	{
		CoverCamera.Release();
		--iLoading;
		TorbeLor.nGoodsGet ret = result as TorbeLor.nGoodsGet;
		if (ret == null)
		{
			ASummonFail(new ZenlaVia.SvError(ZenlaVia.eErrorCode.NULL_OR_EMPTY), request);
			return;
		}

		DataHandler.AddGoods(ret.result, ret.playCurrency, true);
		DataHandler.SaveData();
		GameUIMgr.SOpenPopupGoods(ret.result, null, LocalizationText.GetText("summon_result"));
		SoundMgr.PlaySfx(SoundName.SummonBoss);
		BagMgr.SSetBadge();
		Localize();
	}

	private void ASummonFail(ZenlaVia.SvError error, object request)
	{
		if (iLoading > 0)
		{
			CoverCamera.Release();
			--iLoading;
		}
		GameUIMgr.SOpenToast(LocalizationText.GetText("msg_lackgoods"), 2f, 1);
	}
}
