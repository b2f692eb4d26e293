using System;

namespace TorbeLor
{
    // 저장 후 서버에서 돌려주는 데이터 형식 체크
    [Serializable]
    public class nSaveReturn
    {
        /// <summary>
        /// The server's reply after a save, carrying the current mail count.
        /// </summary>
        public int mailCount;
    }
}
