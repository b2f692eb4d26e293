/*
 * Keeps shop items in dicShop keyed by id, plus one id list per shop type in shopIdList, indexed
 * by the type's integer value. LoadShop fills both and links Pass shop items to their pass page,
 * so LoadPass must run first. LoadShopPlay then overlays purchase counts and resets any that have
 * expired, and after that sorts selected type lists by sortOrder; the limited variant moves
 * sold-out items to the end. BuyShop records a purchase and re-sorts limited lists as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class DataHandler
{
	public static void LoadShop(TorbeLor.dShop[] datas)
	{
		for (int i = 0; i < datas.Length; i++)
		{
			// Items with no rewards never enter dicShop or the lists. The Pass link below also
			// reads rewards[0].
			if (datas[i].rewards.Length == 0)
				continue;

			int key = datas[i].id;
			// MaxValue means no reset is pending until play data or a purchase sets a real time.
			datas[i].refreshAt = DateTime.MaxValue;

			// Reloading an id replaces its entry but keeps its list position. Only new ids are
			// appended, so a list never holds duplicates.
			if (dicShop.ContainsKey(key))
			{
				dicShop[key] = datas[i];
			}
			else
			{
				dicShop.Add(key, datas[i]);
				int typeindex = (int)datas[i].shopType;
				if (typeindex >= 0 && typeindex < shopIdList.Length)
					shopIdList[typeindex].Add(key);
			}

			//-패스 연결상점에 id정보 넣기
			if (datas[i].shopType == TorbeLor.eShopType.Pass)
			{
				TorbeLor.dPass pass = GetPassById(datas[i].rewards[0].rewardId);	//rewardId가 패스의 id인것 임.
				if (pass != null)
				{
					// rewardCount carries the page index. A page outside the pass's page range is
					// ignored.
					int pageindex = (int)datas[i].rewards[0].rewardCount;
					if (pageindex >= 0 && pageindex < pass.shopIds.Length)
						pass.shopIds[pageindex] = key;
				}
			}
		}
	}

	public static void LoadShopPlay(TorbeLor.sShopPlay[] playdatas)
	{
		for (int i = 0; i < playdatas.Length; i++)
		{
			int key = playdatas[i].sid;
			if (!dicShop.ContainsKey(key))
				continue;

			// An expired limit is reset before it is copied, so the old count never shows.
			if (playdatas[i].refreshAt <= TimeUtils.Now())
			{
				playdatas[i].buyCnt = 0;
				playdatas[i].refreshAt = DateTime.MaxValue;
			}

			dicShop[key].buyCnt = playdatas[i].buyCnt;
			dicShop[key].totalCnt = playdatas[i].totalCnt;
			dicShop[key].refreshAt = playdatas[i].refreshAt;
		}

		SortShopIdsOrder(TorbeLor.eShopType.Dia);
		SortShopIdsOrder(TorbeLor.eShopType.CostumeCloth);
		SortShopIdsOrder(TorbeLor.eShopType.CostumeWeapon);
		SortShopIdsOrder(TorbeLor.eShopType.General);
		SortShopIdsOrder(TorbeLor.eShopType.Mileage);

		SortShopIdsOrderLimit(TorbeLor.eShopType.Event);
		SortShopIdsOrderLimit(TorbeLor.eShopType.SpecialPack);
		SortShopIdsOrderLimit(TorbeLor.eShopType.CostumePack);
	}

	private static void SortShopIdsOrder(TorbeLor.eShopType shoptype)
	{
		int typeindex = (int)shoptype;
		if (shopIdList[typeindex].Count == 0)
			return;

		int iCount = shopIdList[typeindex].Count;

		// Insertion sort from the back: element i moves right past the following elements with a
		// strictly smaller sortOrder. The result is ascending, and equal orders keep their
		// relative order. Example: orders [3, 1, 2]; at i = 0, 3 passes both, so after RemoveAt it
		// is inserted at 2, giving [1, 2, 3].
		for (int i = iCount - 2; i >= 0; --i)
		{
			int topId = shopIdList[typeindex][i];

			int topOrder = dicShop[topId].sortOrder;

			int insertIndex = i;
			for (int j = i + 1; j < iCount; ++j)
			{
				int targetid = shopIdList[typeindex][j];
				int targetorder = dicShop[targetid].sortOrder;

				if (topOrder <= targetorder)
					break;

				insertIndex = j;
			}

			if (insertIndex != i)
			{
				shopIdList[typeindex].RemoveAt(i);
				shopIdList[typeindex].Insert(insertIndex, topId);
			}
		}
	}

	private static void SortShopIdsOrderLimit(TorbeLor.eShopType shoptype)
	{
		int typeindex = (int)shoptype;
		if (shopIdList[typeindex].Count == 0)
			return;

		int iCount = shopIdList[typeindex].Count;

		for (int i = iCount - 2; i >= 0; --i)
		{
			int topId = shopIdList[typeindex][i];
			TorbeLor.dShop topdata = dicShop[topId];

			// Adds 100000 when buyCnt reaches limitCnt, so sold-out items sort after in-stock ones
			// as long as sortOrder values stay below that gap.
			int topOrder = topdata.sortOrder + (topdata.buyCnt >= topdata.limitCnt ? 100000 : 0);

			int insertIndex = i;
			for (int j = i + 1; j < iCount; ++j)
			{
				int targetid = shopIdList[typeindex][j];
				TorbeLor.dShop targetdata = dicShop[targetid];

				int targetorder = targetdata.sortOrder + (targetdata.buyCnt >= targetdata.limitCnt ? 100000 : 0);

				if (topOrder <= targetorder)
					break;

				insertIndex = j;
			}

			if (insertIndex != i)
			{
				shopIdList[typeindex].RemoveAt(i);
				shopIdList[typeindex].Insert(insertIndex, topId);
			}
		}
	}

	public static List<int> GetShopIds(TorbeLor.eShopType shoptype)
	{
		return shopIdList[(int)shoptype];
	}

	public static TorbeLor.dShop GetShop(int key)
	{
		return dicShop[key];
	}

	public static TorbeLor.dShop GetShopByIndex(TorbeLor.eShopType shoptype, int index)
	{
		int typeindex = (int)shoptype;
		// An out-of-range index returns null instead of throwing.
		if (index < 0 || index >= shopIdList[typeindex].Count)
			return null;

		int key = shopIdList[typeindex][index];
		return dicShop[key];
	}

	public static void ResetShop()
	{
		// Only clears entries whose refresh time has passed. The type lists are not re-sorted
		// here.
		foreach (var item in dicShop)
		{
			if (item.Value.refreshAt <= TimeUtils.Now())
			{
				item.Value.buyCnt = 0;
				item.Value.refreshAt = DateTime.MaxValue;
			}
		}
	}

	public static string GetShopPrice(int key, int icount)
	{
		// An unknown or negative key shows a fixed cash price of 9999.
		if (key < 0 || !dicShop.ContainsKey(key))
			return FormatString.TextPriceCash(9999);

		TorbeLor.dShop datashop = dicShop[key];
		// buyingType 2 shows ad text. Type 1 uses the store price when a productId exists and
		// IapMgr returns text, and otherwise buyingCnt × icount as cash. Other types show a plain
		// number; for example, buyingCnt 50 and icount 3 give 150.
		if (datashop.buyingType == 2)
			return LocalizationText.GetText("adbuff_playad");
		else if (datashop.buyingType == 1)
		{
			if (!string.IsNullOrEmpty(datashop.productId))
			{
				string price = IapMgr.SGetPrice(datashop.productId);
				if (!string.IsNullOrEmpty(price))
					return price;
				else
					return FormatString.TextPriceCash(datashop.buyingCnt * icount);
			}
			else
				return FormatString.TextPriceCash(datashop.buyingCnt * icount);
		}
		else
			return FormatString.TextInt(datashop.buyingCnt * icount);
	}

	public static void BuyShop(int key, int ibuycnt, int itotalcnt, DateTime refreshtime)
	{
		if (key < 0 || !dicShop.ContainsKey(key))
			return;

		TorbeLor.dShop datashop = dicShop[key];
		datashop.buyCnt = ibuycnt;
		datashop.totalCnt = itotalcnt;
		// Default and Account refresh types never reset, so refreshAt stays at MaxValue. The other
		// types take the given time.
		if (datashop.refreshType == TorbeLor.eRefreshType.Default || datashop.refreshType == TorbeLor.eRefreshType.Account)
			datashop.refreshAt = DateTime.MaxValue;
		else
			datashop.refreshAt = refreshtime;

		// Event lists re-sort only when this purchase sold the item out. SpecialPack and
		// CostumePack lists re-sort on every purchase.
		if ((datashop.buyCnt >= datashop.limitCnt && datashop.shopType == TorbeLor.eShopType.Event) ||
			datashop.shopType == TorbeLor.eShopType.SpecialPack || datashop.shopType == TorbeLor.eShopType.CostumePack)
			SortShopIdsOrderLimit(datashop.shopType);
	}
}
