using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's chat notice row: a message shown in the chat.
    /// </summary>
    [Serializable]
    public class dChatNotice
    {
        public string msg;

        /// <summary>
        /// No chat notice.
        /// </summary>
        public static dChatNotice[] LocalDatas()
        {
            return new dChatNotice[0];
        }
    }

    /// <summary>
    /// The game's response of GET game/noticechat: the current chat notices.
    /// </summary>
    [Serializable]
    public class dChatNoticeDatas
    {
        public dChatNotice[] sysNoticeChat;
    }
}
