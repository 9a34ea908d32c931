/*
 * Fills one message cell from a ChatMessageData: text, sender name and the preformatted send time.
 * It also loads a sender icon and an optional daimyo crest from Resources. ChatWindowView
 * instantiates one cell per message and calls Initialize immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameChat
{
    /// <summary>
    /// チャットメッセージセルView
    /// </summary>
    public class ChatCellView : MonoBehaviour
    {
        /// <summary>
        /// メッセージText
        /// </summary>
        [SerializeField] private Text _messageText = null;

        /// <summary>
        /// ユーザ名Text
        /// </summary>
        [SerializeField] private Text _userNameText = null;

        /// <summary>
        /// 送信時刻Text
        /// </summary>
        [SerializeField] private Text _sendTimeText = null;

        /// <summary>
        /// 家紋（武将)
        /// </summary>
        [SerializeField] private Image _kamonImage = null;

        /// <summary>
        /// 大名アイコン
        /// </summary>
        [SerializeField] private Image _daimyoImage = null;

        /// <summary>
        /// 武将アイコン
        /// </summary>
        public static readonly string BUSYO_RESOURCE_FORMAT = "Prefabs/Player/Sprite/unit{0}";
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="data"></param>
        public void Initialize(ChatMessageData data, bool isNeedDaimyoIcon)
        {
            _messageText.text = data.Message;
            _userNameText.text = data.SenderData.Name;
            _sendTimeText.text = data.SendTime;

            // A nonzero BusyoSpriteResourceId picks the busyo sprite, so 7 gives
            // Prefabs/Player/Sprite/unit7. A value of 0 falls back to the sender's daimyo crest,
            // as SendNotifyMessage messages do.
            if (data.SenderData.BusyoSpriteResourceId != 0)
            {
                _kamonImage.overrideSprite = Resources.Load<Sprite>(
                    string.Format(BUSYO_RESOURCE_FORMAT, data.SenderData.BusyoSpriteResourceId));
            }
            else
            {
                _kamonImage.overrideSprite = Resources.Load<Sprite>(
                    string.Format(ChatController.DAIMYO_KAMON_FORMAT, data.SenderData.DaimyoId));
            }

            // When the crest isn't needed, the image stays in the layout but is made fully
            // transparent with Color.clear. White shows the sprite in its own colours again.
            if (isNeedDaimyoIcon)
            {
                _daimyoImage.overrideSprite = Resources.Load<Sprite>(
                    string.Format(ChatController.DAIMYO_KAMON_FORMAT, data.SenderData.DaimyoId));
                _daimyoImage.color = Color.white;
            }
            else
            {
                _daimyoImage.color = Color.clear;
            }
        }
    }
}
