/*
 * Holds which chat is on screen: own guild, one private target, or one other-guild target. Each
 * Open method first clears all three through ClearStatus and then sets its own, so at most one is
 * active at a time. It then raises OnChatSwitched. Online status text goes out through
 * OnOnlineStatusChanged on every clear, on opening a private chat, and whenever that target's
 * IsOnline changes.
 */
using UnityEngine;
using EventExtension;

namespace GameChat
{
    public class ChatCurrentDisplayModel
    {
        public ChatCurrentDisplayModel()
        {
            // Starts in own-guild mode with no targets, which ChatController's first direct
            // SwitchChat call relies on.
            IsMyGuildChatMode = true;
        }
        /// <summary>
        /// マイギルドチャットが開かれているか
        /// </summary>
        public bool IsMyGuildChatMode { get; private set; }

        /// <summary>
        /// 現在個人チャットVIEWに表示されているメッセージの送信先ギルド大名(ギルド戦の自分にチャット仕掛けられた敵大名リストから)
        /// </summary>
        public ChatTargetUserData CurrentPrivateChatTarget { get; private set; }

        /// <summary>
        /// 現在諜報・交渉チャットVIEWに表示されているメッセージの送信先ギルド
        /// </summary>
        public ChatOtherGuildData CurrentOtherGuildChatTarget { get; private set; }

        public event System.Action OnChatSwitched;
        public event System.Action<string> OnOnlineStatusChanged;
        
        /// <summary>
        /// 自分のギルドチャットを開く
        /// </summary>
        public void OpenMyGuildChat()
        {
            ClearStatus();
            IsMyGuildChatMode = true;
            OnChatSwitched.SafeInvoke();

        }

        /// <summary>
        /// 個人チャットを開く
        /// </summary>
        /// <param name="target"></param>
        public void OpenPrivateChat(ChatTargetUserData target)
        {
            ClearStatus();
            CurrentPrivateChatTarget = target;
            // ClearStatus removes this subscription before the next switch, so a previous target
            // no longer updates the label.
            CurrentPrivateChatTarget.OnIsOnlineChanged += EmitOnlineStatusChangedEvent;
            // Fires right away so the label shows this target's status, replacing the empty text
            // ClearStatus just emitted.
            EmitOnlineStatusChangedEvent();
            OnChatSwitched.SafeInvoke();

        }

        /// <summary>
        /// ギルドチャット(交渉の時は他ギルド)を開く
        /// </summary>
        /// <param name="target"></param>
        public void OpenOtherGuildChat(ChatOtherGuildData target)
        {
            ClearStatus();
            CurrentOtherGuildChatTarget = target;
            OnChatSwitched.SafeInvoke();
        }
        
        private void ClearStatus()
        {
            IsMyGuildChatMode = false;
            if (CurrentPrivateChatTarget != null)
            {
                CurrentPrivateChatTarget.OnIsOnlineChanged -= EmitOnlineStatusChangedEvent;
            }

            CurrentPrivateChatTarget = null;
            CurrentOtherGuildChatTarget = null;
            // Both targets are null at this point, so the emitted text is always an empty string.
            EmitOnlineStatusChangedEvent();
        }

        private void EmitOnlineStatusChangedEvent()
        {
            OnOnlineStatusChanged.SafeInvoke(GetOnlineStatusText());
        }
        /// <summary>
        /// ユーザとのオンラインステータス文言を取得
        /// </summary>
        /// <remarks>
        /// 個人チャット以外の場合は空文字が返ってくる
        /// </remarks>
        /// <returns></returns>
        public string GetOnlineStatusText()
        {
            var text = string.Empty;
            if (CurrentPrivateChatTarget != null)
            {
                text = ChatSelectCellView.GetOnlineStatusText(CurrentPrivateChatTarget.IsOnline);
            }

            return text;
        }
    }
}
