/*
 * Holds the player's boxes as a box-id to count dictionary and converts it to and from an nIdCnt
 * array, since the array is the serialized field. Save flattens the dictionary into boxCounts,
 * writes the object to pb.es3 under a key built from PrefsKey and the server number, then clears
 * the array again. Load seeds a missing key with an empty instance, loads it and calls
 * OnAfterDeserialize to rebuild the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorbeLor;
using UnityEngine;

namespace TorbeLor
{
    // 유저가 가지고 있는 게임 상자 데이터
    [Serializable]
    public class cBoxData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "PlayBox";
        [SerializeField] protected nIdCnt[] boxCounts;
        public Dictionary<int, int> dicBoxCount = new Dictionary<int, int>(64); // [ key = 보상 아이디 value = 몇개들어있는가 ]
        
        public cBoxData()
        {
        }
        
        /// <summary>
        /// Builds the dictionary straight from an nIdCnt array, such as the one carried in
        /// nPlayData.playBox.
        /// </summary>
        public cBoxData(nIdCnt[] datas)
        {
            boxCounts = datas;
            OnAfterDeserialize();
        }

        /// <summary>
        /// Copies every dictionary entry into a new nIdCnt array in enumeration order; an empty
        /// dictionary gives an empty array, not null.
        /// </summary>
        public nIdCnt[] GetPlayData()
        {
            nIdCnt[] datas = new nIdCnt[dicBoxCount.Count];
            int _cnt = 0;
            foreach (var data in dicBoxCount)
            {
                datas[_cnt] = new nIdCnt(data.Key, data.Value);
                _cnt++;
            }
            return datas;
        }

        public void Save(int iserver)
        {
            boxCounts = GetPlayData();
            OnBeforeSerialize(); // 딕셔너리는 직렬화 불가능 + API 통신시 딕셔너리 불가능 + JsonUtility는 딕셔너리 불가능 + 따라서 배열구조로 변환해줌 
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            ES3.Save<cBoxData>(_prefkey, this, "pb.es3");
            boxCounts = null; //중복 직렬화 방지
        }

        public static cBoxData Load(int iserver)
        {
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (!ES3.KeyExists(_prefkey, "pb.es3")) ES3.Save<cBoxData>(_prefkey, new cBoxData(), "pb.es3");
            cBoxData outdata = ES3.Load<cBoxData>(_prefkey, "pb.es3");
            outdata.OnAfterDeserialize();
            return outdata;
        }   

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Merges boxCounts into the dictionary, with a repeated sid keeping the last count seen.
        /// It then rebuilds the dictionary by inserting the entries in ascending key order. Nulling
        /// boxCounts at the end makes a second call a no-op, so calling it again after Load changes
        /// nothing.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // arrayList to Dictionary 
            if (boxCounts != null)
            {
                for (int i = 0; i < boxCounts.Length; ++i)
                {
                    var key = boxCounts[i].sid;
                    if (dicBoxCount.ContainsKey(key))
                    {
                        dicBoxCount[key] = boxCounts[i].cnt;
                    }
                    else
                    {
                        dicBoxCount.Add(key, boxCounts[i].cnt);
                    }
                }
                dicBoxCount = dicBoxCount.OrderBy(item => item.Key)
                         .ToDictionary(x => x.Key, x => x.Value);
                boxCounts = null;
            }        
        }
    }
}
