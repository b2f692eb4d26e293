// The game's response of GET game/notice: the current notices.
using System;

namespace TorbeLor
{
    [Serializable]
    public class dNoticeDatas
    {
        public dNotice[] sysNotice;
    }
}
