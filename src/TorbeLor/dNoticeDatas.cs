using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's response of GET game/notice: the current notices.
    /// </summary>
    [Serializable]
    public class dNoticeDatas
    {
        public dNotice[] sysNotice;
    }
}
