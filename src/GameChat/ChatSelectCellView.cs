/*
 * A list cell that shows a chat target's name, a crest sprite and, for individual users, a live
 * online status. For users it subscribes to the data's OnIsOnlineChanged and stores the matching
 * unsubscribe in _onDestroy. Both Destroy and Unity's OnDestroy run that unsubscribe.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EventExtension;

namespace GameChat
{
    public class ChatSelectCellView : MonoBehaviour
    {
        [SerializeField] Text _userNameText;
        [SerializeField] Image _kamonImage;
        [SerializeField] Text _onlineStatusText;
        public Button SelectButton;
        /// <summary>
        /// Collects unsubscribe actions; it stays null for guild cells, and SafeInvoke skips a null
        /// delegate.
        /// </summary>
        Action _onDestroy;

        public void Initialize(ChatTargetUserData data)
        {
            _userNameText.text = data.Name;
            _kamonImage.overrideSprite = Resources.Load<Sprite>(string.Format(ChatCellView.BUSYO_RESOURCE_FORMAT, data.BusyoSpriteResourceId));
            Action onIsOnlineStatusChanged = () =>
            {
                _onlineStatusText.text = GetOnlineStatusText(data.IsOnline);
            };
            data.OnIsOnlineChanged += onIsOnlineStatusChanged;
            _onDestroy += () => { data.OnIsOnlineChanged -= onIsOnlineStatusChanged; };
            // Called once right away so the label shows the current status before any change event
            // arrives.
            onIsOnlineStatusChanged();
        }

        public void Initialize(ChatOtherGuildData data)
        {
            _userNameText.text = data.Name + Message.GetMessage(403);
            _kamonImage.overrideSprite = Resources.Load<Sprite>(string.Format(ChatController.DAIMYO_KAMON_FORMAT, data.DaimyoId));
        }

        public void Destroy()
        {
            // Runs here and again from OnDestroy when the object is destroyed, so the removal
            // executes twice.
            _onDestroy.SafeInvoke();
            Destroy(gameObject);
        }

        // シーン切替や親の破棄で消えた時も購読を解除する
        void OnDestroy()
        {
            _onDestroy.SafeInvoke();
        }

        public static string GetOnlineStatusText(bool isOnline)
        {
            return isOnline ? "<color=#008000FF>online</color>" : "<color=grey>offline</color>";
        }
    }
}
