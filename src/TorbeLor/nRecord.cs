/*
 * Small request and response types for syncing records. RequestRecrod sends a kill count and play
 * time set through its constructor, and RecordReturn receives the daily and lifetime records.
 */
using UnityEngine;

namespace TorbeLor
{
    [System.Serializable]
    public class RequestRecrod
    {
        [SerializeField] int monsterKill;
        [SerializeField] int playTime;
        public RequestRecrod(int imonkill, int itime)
        {
            monsterKill = imonkill;
            playTime = itime;
        }
    }
    [System.Serializable]
    public class RecordReturn
    {
        [SerializeField] cDailyRecord playRecordDaily;
        [SerializeField] cTotalRecord playRecordTotal;
    }
}
