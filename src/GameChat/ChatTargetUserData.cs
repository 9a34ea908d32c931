/*
 * One private-chat candidate with a display name, sprite id and user id. Its online flag raises
 * OnIsOnlineChanged, which ChatCurrentDisplayModel listens to for the selected target.
 */
using System;
using EventExtension;

namespace GameChat
{
    [Serializable]
    public class ChatTargetUserData
    {
        /// <summary>
        /// 表示する名前
        /// </summary>
        public string Name;
        /// <summary>
        /// 武将スプライトResourceのID
        /// </summary>
        public int BusyoSpriteResourceId;
        /// <summary>
        /// ユーザID
        /// </summary>
        public string UserId;

        private bool _isOnline;
        /// <summary>
        /// オンラインステータス
        /// </summary>
        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                // Setting the same value returns early, so the event fires only on an actual
                // change.
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                OnIsOnlineChanged.SafeInvoke();
            }
        }

        public event System.Action OnIsOnlineChanged;
    }
}
