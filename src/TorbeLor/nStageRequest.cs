/*
 * Carries the current and cleared stage numbers plus a clear flag.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class nStageRequest
    {
        public int curStage;
        public int clearStage;
        public bool isClear; // 클리어 여부
    }
}
