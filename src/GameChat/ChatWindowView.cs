/*
 * Shows the message list. ChangeChat destroys every cell and instantiates one ChatCellView per log
 * entry, while ReceiveMessage appends a single cell. _isNeedDaimyoIcon, set by ChangeChat, also
 * applies to cells received later. The MoveBottom coroutine delays scrolling to the bottom by one
 * frame. It runs after a rebuild while the view is active, after the player's own new message, and
 * through MoveBottonChat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EventExtension;

namespace GameChat
{
    public class ChatWindowView : MonoBehaviour
    {
        /// <summary>
        /// メッセージが並ぶViewのParentTransform
        /// </summary>
        [SerializeField] private Transform _messageCellParentTransform = null;

        /// <summary>
        /// ChatCellViewのPrefab
        /// </summary>
        [SerializeField] private ChatCellView _chatCellViewPrefab = null;

        /// <summary>
        /// メッセージのスクロール
        /// </summary>
        [SerializeField] private ScrollRect _scrollRect = null;

        /// <summary>
        /// 戻るボタン
        /// どこ宛のチャット(個人 or 交渉 or 諜報)が見てるかで違う動きになる。
        /// </summary>
        [SerializeField] private Button _backButton = null;

        /// <summary>
        /// 戻るボタンのテキスト
        /// </summary>
        [SerializeField] private Text _backButtonText = null;

        private bool _isNeedDaimyoIcon;

        public event System.Action OnClickBackButton;

        private void Awake()
        {
            // Forwards clicks to OnClickBackButton, which ChatController uses to show the switcher
            // again.
            _backButton.onClick.AddListener(() =>
            {
                OnClickBackButton.SafeInvoke();
            });
        }

        /// <summary>
        /// メッセージを受信
        /// </summary>
        /// <param name="data"></param>
        public void ReceiveMessage(ChatMessageData data)
        {
            var messageView = Instantiate(_chatCellViewPrefab, _messageCellParentTransform, false);
            messageView.Initialize(data, _isNeedDaimyoIcon);
            // Only the local player's own messages scroll the list, matched by UserId against
            // GvGDataStore's player. Other messages are appended without moving the view.
            if (data.SenderData.UserId == GvGDataStore.getInstance().MyGvGPlayer.UserId)
            {
                // 自分の発言のとき：連投できるように下にスクロールする。
                StartCoroutine(MoveBottom());
            }
        }

        /// <summary>
        /// 切り替える
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="isBackButtonEnabled"></param>
        /// <param name="backButtonText"></param>
        public void ChangeChat(
            IList<ChatMessageData> dataList,
            bool isBackButtonEnabled,
            string backButtonText,
            bool isNeedDaimyoIcon)
        {
            _backButton.gameObject.SetActive(isBackButtonEnabled);
            _backButtonText.text = backButtonText;
            _isNeedDaimyoIcon = isNeedDaimyoIcon;
            ClearMessage();
            foreach (var data in dataList)
            {
                var messageView = Instantiate(_chatCellViewPrefab, _messageCellParentTransform, false);
                messageView.Initialize(data, _isNeedDaimyoIcon);
            }

            // Coroutines can't start on an inactive object, so the scroll is skipped here. Open
            // scrolls later through MoveBottonChat.
            if (gameObject.GetActive())
            {
                StartCoroutine(MoveBottom());
            }
        }

        public void MoveBottonChat()
        {
            StartCoroutine(MoveBottom());
        }
        /// <summary>
        /// メッセージを消す
        /// </summary>
        private void ClearMessage()
        {
            // Iterates from the last child down. Destroy takes effect at the end of the frame, so
            // the children stay in place while the loop runs.
            for (var i = _messageCellParentTransform.childCount - 1; 0 <= i; i--)
            {
                var child = _messageCellParentTransform.GetChild(i).gameObject;
                Destroy(child);
            }
        }

        /// <summary>
        /// 下まで移動(埋めれないレイアウト上の都合で1フレーム待って残りスクロール)
        /// </summary>
        private IEnumerator MoveBottom()
        {
            yield return null;
            // For a vertical ScrollRect, 0 is the bottom and 1 is the top.
            _scrollRect.verticalNormalizedPosition = 0;
        }
    }
}
