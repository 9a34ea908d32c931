using System;

namespace GameChat
{
    /// <summary>
    /// 送信者データ
    /// </summary>
    [Serializable]
    public class ChatMessageSenderData
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name;

        /// <summary>
        /// 武将家紋のリソースID
        /// </summary>
        public int BusyoSpriteResourceId;

        /// <summary>
        /// 大名ID
        /// </summary>
        public int DaimyoId;
        
        /// <summary>
        /// ユーザID
        /// </summary>
        public string UserId;

        public override string ToString()
        {
            // DaimyoId is left out of the log text.
            return new { Name, BusyoSpriteResourceId, UserId }.ToString();
        }
    }
}
