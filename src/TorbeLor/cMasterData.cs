/*
 * Serializable holder for a single master code string.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class cMasterData
    {
        public string masterCode;
        public cMasterData()
        {
        }
    }
}
