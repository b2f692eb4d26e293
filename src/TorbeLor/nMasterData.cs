/*
 * Pairs a master record with an array of per-player play data.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class nMasterData
    {
        public cMasterData master;
        public cPlayData[] user;
    }
}
