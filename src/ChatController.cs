/*
 * Drives the chat window. Initialize connects the ChatNetworkClient on the same object, wires its
 * receive events, the input view and the three chat-type buttons, and hands one ChatModel to
 * ChatSwitcher. The model's CurrentDisplayChat decides which channel is on screen. Its
 * OnChatSwitched event calls SwitchChat, which sets the header and reloads the log through
 * RefreshChatLog. Incoming messages and log updates are shown only when their channel matches that
 * selection, and Send routes outgoing text by the same selection. Initialize fills audioSources,
 * which Open, Close and Send index into.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameChat;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Both required components are fetched with GetComponent in Initialize, so Unity keeps them on the
/// same GameObject as this controller.
/// </summary>
[RequireComponent(typeof(ChatNetworkClient))]
[RequireComponent(typeof(ChatSwitcher))]
public class ChatController : MonoBehaviour
{
    private ChatNetworkClient _chatNetworkClient;
    private ChatSwitcher _chatSwitcher;
    private ChatMessageSenderData _senderData;
    /// <summary>
    /// Crest of the player's own daimyo, loaded once in Initialize and shown by SwitchChat in
    /// own-guild mode.
    /// </summary>
    private Sprite _guildChatIconSprite;
    [SerializeField] private ChatWindowView _chatWindowView = null;
    [SerializeField] private Button _chatChangeButtonPrivateChat = null;
    [SerializeField] private Button _chatChangeButtonBouryakuChat = null;
    [SerializeField] private Button _chatChangeButtonNegotiationChat = null;
    [SerializeField] private Image _daimyoIconImage = null;
    [SerializeField] private Text _chatNameText = null;
    [SerializeField] private Text _onlineStatusText = null;
    [SerializeField] private InputChatMessageView _inputChatMessageView = null;
    [SerializeField] private Button _openInputChatMessageViewButton = null;
    [SerializeField] private Button _backgroundCloseButton = null;
    [SerializeField] private GameObject _contentRoot = null;
    /// <summary>
    /// The same instance is handed to ChatSwitcher, and a new one is created on each Initialize.
    /// </summary>
    private ChatModel _chatModel;
    /// <summary>
    /// 家紋リソース
    /// </summary>
    public static readonly string DAIMYO_KAMON_FORMAT = "Prefabs/Kamon/MyDaimyoKamon/{0}";
        /// <summary>
    /// 送信時間フォーマット
    /// </summary>
    public static readonly string SEND_TIME_FORMAT = "M/dd H:mm";

    /// <summary>
    /// AudioSource components of the object named SEController, looked up in Initialize and played
    /// by fixed index (2, 4 and 5).
    /// </summary>
    AudioSource[] audioSources;
    #region LifeCycles

    /// <summary>
    /// Hides the content and the background close button at start, so the window appears only after
    /// Open.
    /// </summary>
    private void Start()
    {
        Close();
    }

    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="daimyoId"></param>
    public void Initialize(int daimyoId, int langId, ChatMessageSenderData senderData)
    {
        // GameObject.Find looks up by name, so an object called SEController must be in the scene
        // when Initialize runs. GetComponents returns its AudioSources in component order, which
        // the indices rely on.
        GameObject t_SEController = GameObject.Find("SEController");
        audioSources = t_SEController.GetComponents<AudioSource>();

        Debug.Log("[chat] initialize " + new { DaimyoId = daimyoId, senderData.UserId, SenderData = senderData });

        if (string.IsNullOrEmpty(senderData.UserId))
            {
                audioSources[4].Play();
                Debug.LogError("user idが不正です");
                
            }
        _chatModel = new ChatModel();
        _senderData = senderData;

        // DAIMYO_KAMON_FORMAT with daimyo id 12 gives Prefabs/Kamon/MyDaimyoKamon/12.
        // Resources.Load returns null if no sprite is at that path.
        _guildChatIconSprite = Resources.Load<Sprite>(string.Format(DAIMYO_KAMON_FORMAT, daimyoId));
        _chatNetworkClient = GetComponent<ChatNetworkClient>();
        _chatNetworkClient.gameObject.SetActive(true);
        _chatNetworkClient.SetLang(langId);
        _chatNetworkClient.Connect(daimyoId, senderData.UserId);

        //ギルドチャット
        _chatNetworkClient.OnReceiveMessage += (message) =>
        {
            Debug.Log("receive data " + message);
            // Own-guild messages are added to the view only while own-guild mode is on screen.
            // Otherwise this handler drops them.
            if (_chatModel.CurrentDisplayChat.IsMyGuildChatMode)
            {
                _chatWindowView.ReceiveMessage(message);
            }

        };
        //個人チャット
        _chatNetworkClient.OnReceivePrivateMessage += (channelName, message) =>
        {
            Debug.Log("receive private chat data " + new { ChannelName = channelName, Message = message });
            // A null target means a private chat is not on screen. The check below then returns
            // without showing anything.
            var privateTarget = _chatModel.CurrentDisplayChat.CurrentPrivateChatTarget;
            // 現在見てるチェンネルに来たチャットなら表示する
            if (privateTarget == null
                || channelName != _chatNetworkClient.GetPrivateMessageChannelName(privateTarget.UserId))
            {
                return;
            }

            _chatWindowView.ReceiveMessage(message);
        };
        //ギルドチャット(情報・交渉)
        _chatNetworkClient.OnReceiveOtherGuildMessage += (channelName, message) =>
        {
            Debug.Log("receive other guild data " + new { ChannelName = channelName, Message = message });
            var otherGuildTarget = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget;
            // Other-guild messages are matched on the selected target's GuildChatName, which
            // covers both Bouryaku and Negotiation chats.
            if (otherGuildTarget == null || channelName != otherGuildTarget.GuildChatName)
            {
                return;
            }

            _chatWindowView.ReceiveMessage(message);
        };
        // チャットメッセージ送信イベント
        _inputChatMessageView.OnSendMessage += Send;

        // Clicks arrive only while this button is interactable. SwitchChat turns it off for
        // read-only other-guild chats.
        _openInputChatMessageViewButton.onClick.AddListener(() =>
        {
            _inputChatMessageView.Show();
            audioSources[2].Play();
        });

        _chatSwitcher = GetComponent<ChatSwitcher>();
        // ChatSwitcher receives the same ChatModel instance this controller reads
        // CurrentDisplayChat from.
        _chatSwitcher.Initialize(_chatModel);
        // CurrentDisplayChat raises this on every switch and whenever the selected private
        // target's online flag changes.
        _chatModel.CurrentDisplayChat.OnOnlineStatusChanged += statusText =>
        {
            _onlineStatusText.text = statusText;
        };
       
        // Seeds the label once, because no switch has happened yet. For the initial own-guild mode
        // this is an empty string.
        _onlineStatusText.text = _chatModel.CurrentDisplayChat.GetOnlineStatusText();
        _chatModel.CurrentDisplayChat.OnChatSwitched += SwitchChat;
        // Called directly so the header and log match the default own-guild mode before any
        // switch.
        SwitchChat();

        // Each chat-type button shows the switcher for its type and hides that button's alert
        // image. It then starts a coroutine fetch whose callback stores the result in the model
        // and asks the switcher to refresh its candidates. The list therefore fills in after the
        // switcher is already shown.
        _chatChangeButtonPrivateChat.onClick.AddListener(() =>
        {
            audioSources[5].Play();
            _chatSwitcher.ClearAndAShow(ChatSwitcher.ChatType.Private);
            _chatChangeButtonPrivateChat.GetComponent<GvGAlertImage>().HideAlertImage();
            StartCoroutine(_chatNetworkClient.FetchPrivateChatUserCandidateList(userList =>
            {
                _chatModel.UpdateChatTargetUserDataList(userList.ToList());
                _chatSwitcher.UdpateTargetCandidateUser();
            }));
        });

        _chatChangeButtonBouryakuChat.onClick.AddListener(() =>
        {
            audioSources[5].Play();
            _chatSwitcher.ClearAndAShow(ChatSwitcher.ChatType.Bouryaku);
            _chatChangeButtonBouryakuChat.GetComponent<GvGAlertImage>().HideAlertImage();
            // Bouryaku and Negotiation fetches both call UpdateChatTargetGuildDataList, so
            // whichever callback runs last owns the model's guild list.
            StartCoroutine(_chatNetworkClient.FetchBouryakuGuildChatCandidateList(guildList =>
            {
                _chatModel.UpdateChatTargetGuildDataList(guildList.ToList());
                _chatSwitcher.UdpateTargetCandidateBouryaku();
            }));
        });
        _chatChangeButtonNegotiationChat.onClick.AddListener(() =>
        {
            audioSources[5].Play();
            _chatSwitcher.ClearAndAShow(ChatSwitcher.ChatType.Negotiation);
            _chatChangeButtonNegotiationChat.GetComponent<GvGAlertImage>().HideAlertImage();
            StartCoroutine(_chatNetworkClient.FetchNegotiationGuildChatCandidateList(guildList =>
            {
                _chatModel.UpdateChatTargetGuildDataList(guildList.ToList());
                _chatSwitcher.UpdateTargetCandidateNegotiation();
            }));
        });

        // Raised by ChatWindowView's back button. RefreshChatLog makes that button visible for
        // every chat except the own guild.
        _chatWindowView.OnClickBackButton += () =>
        {
            _chatSwitcher.Show();
        };
        _backgroundCloseButton.onClick.AddListener(Close);

        // Rebuilds the whole log only when the updated channel is the one on screen. The current
        // channel is found in priority order: the other-guild target's GuildChatName, then the own
        // guild's channel from daimyoId, then the private target's UserId. With nothing selected
        // the channel is empty and matches only an empty channel name.
        _chatNetworkClient.OnChatLogUpdated += (channelName) =>
        {
            string currentChannel;
            if (_chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget != null)
            {
                currentChannel = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget.GuildChatName;
            }
            else if(_chatModel.CurrentDisplayChat.IsMyGuildChatMode)
            {
                currentChannel = ChatNetworkClient.GetGuildChatChannelName(daimyoId);
            }
            else if (_chatModel.CurrentDisplayChat.CurrentPrivateChatTarget != null)
            {
                currentChannel = _chatModel.CurrentDisplayChat.CurrentPrivateChatTarget.UserId;
            }
            else
            {
                currentChannel = string.Empty;
            }
            if (currentChannel == channelName)
            {
                RefreshChatLog();
            }
        };
    }

    /// <summary>
    /// Builds a ChatMessageData stamped with local time and sends it according to the current
    /// selection. Own guild publishes on the client's default channel, a private target goes
    /// through SendPrivateMessage, and a Negotiation target publishes on that guild's chat channel
    /// with its DaimyoId. An other-guild target of any other Type reaches none of these calls.
    /// </summary>
    private void Send(string message)
    {
        audioSources[2].Play();
        
        var data = new ChatMessageData();
        data.SenderData = _senderData;
        data.Message = message;
        data.SendDateTime = System.DateTime.Now;
        // M/dd H:mm pads the day but not the month or hour, so 09:07 on day 5 of month 3 reads
        // 3/05 9:07. SendDateTime keeps the full value alongside.
        data.SendTime = data.SendDateTime.ToString(SEND_TIME_FORMAT);
        if (_chatModel.CurrentDisplayChat.IsMyGuildChatMode)
        {
            _chatNetworkClient.PublishMessage(data);
        }
        else if (_chatModel.CurrentDisplayChat.CurrentPrivateChatTarget != null)
        {
            _chatNetworkClient.SendPrivateMessage(_chatModel.CurrentDisplayChat.CurrentPrivateChatTarget.UserId, data, false);
        }
        else if (_chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget.Type == ChatOtherGuildData.ChatType.Negotiation)
        {
            var otherGuildTarget = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget;
            _chatNetworkClient.PublishMessage(otherGuildTarget.GuildChatName, otherGuildTarget.DaimyoId, data, false);
        }
    }

    /// <summary>
    /// Shows the window and its background close button, then asks the view to scroll to the bottom
    /// one frame later.
    /// </summary>
    public void Open()
    {
        audioSources[5].Play();
        _contentRoot.SetActive(true);
        _backgroundCloseButton.gameObject.SetActive(true);
        _chatWindowView.MoveBottonChat();


    }

    /// <summary>
    /// Only hides the content root and background close button. Nothing here disconnects the
    /// network client or removes handlers.
    /// </summary>
    public void Close()
    {
        audioSources[2].Play();
        _contentRoot.SetActive(false);
        _backgroundCloseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates the header for the current selection, then the input button, then the log. Own guild
    /// shows the preloaded crest with no name. A private target shows its busyo sprite through
    /// ChatCellView.BUSYO_RESOURCE_FORMAT and its name. An other-guild target shows its daimyo's
    /// crest and name.
    /// </summary>
    private void SwitchChat()
    {
        if (_chatModel.CurrentDisplayChat.IsMyGuildChatMode)
        {
            _daimyoIconImage.overrideSprite = _guildChatIconSprite;
            _chatNameText.text = string.Empty;
        }
        else if (_chatModel.CurrentDisplayChat.CurrentPrivateChatTarget != null)
        {
            var data = _chatModel.CurrentDisplayChat.CurrentPrivateChatTarget;
            _daimyoIconImage.overrideSprite = Resources.Load<Sprite>(
                string.Format(ChatCellView.BUSYO_RESOURCE_FORMAT, data.BusyoSpriteResourceId));
            _chatNameText.text = data.Name;
        }
        else
        {
            // Reached when neither own-guild mode nor a private target is set, so an other-guild
            // target is taken as selected.
            var data = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget;
            _daimyoIconImage.overrideSprite = Resources.Load<Sprite>(
                string.Format(ChatController.DAIMYO_KAMON_FORMAT, data.DaimyoId));
            _chatNameText.text = data.Name;
        }
        var otherGuildData = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget;
        // Only other-guild targets can be read-only. In that case the input button is disabled and
        // any open input view is hidden, so no new message can be typed for that channel.
        var isReadonly = otherGuildData != null && otherGuildData.IsReadonly;
        _openInputChatMessageViewButton.interactable = !isReadonly;
        if (isReadonly)
        {
            _inputChatMessageView.Hide();
        }
        
        RefreshChatLog();
    }

    /// <summary>
    /// Loads the stored log for the current selection and hands it to the view, which rebuilds
    /// every cell. The back button is enabled for everything but own-guild mode, and its label
    /// names the list it returns to. Daimyo icons on cells are turned on only for Negotiation
    /// chats.
    /// </summary>
    private void RefreshChatLog()
    {
        IList<ChatMessageData> log = null;
        var backButtonText = string.Empty;
        bool isNeedDaimyoIcon = false;
        if (_chatModel.CurrentDisplayChat.IsMyGuildChatMode)
        {
            log = _chatNetworkClient.GetGuildChannelLog();
        }
        else if (_chatModel.CurrentDisplayChat.CurrentPrivateChatTarget != null)
        {
            var privateTarget = _chatModel.CurrentDisplayChat.CurrentPrivateChatTarget;
            log = _chatNetworkClient.GetPrivateChannelLog(privateTarget.UserId);
            backButtonText = "個人チャットを選択へ戻る";
        }
        else
        {
            var otherGuildTarget = _chatModel.CurrentDisplayChat.CurrentOtherGuildChatTarget;
            log = _chatNetworkClient.GetOtherGuildCannelLog(otherGuildTarget.GuildChatName);
            var isNegotiation = otherGuildTarget.Type == ChatOtherGuildData.ChatType.Negotiation;
            // Yields 交渉対象を選択へ戻る for Negotiation and 諜報対象を選択へ戻る for any other type.
            backButtonText = isNegotiation ? "交渉対象を選択" : "諜報対象を選択";
            backButtonText += "へ戻る";
            isNeedDaimyoIcon = isNegotiation;
        }

        _chatWindowView.ChangeChat(log, !_chatModel.CurrentDisplayChat.IsMyGuildChatMode, backButtonText,isNeedDaimyoIcon);
    }
    
    /// <summary>
    ///不正動作時通知メッセージ送信
    /// </summary>
    /// <param name="message"></param>
    /// <param name="toDaimyoId"></param>
    public static void SendNotifyMessage(string message, int toDaimyoId = -1)
    {
        // 現状接続できてないと送信できないので、送られるクライアント側に置いてあったらどうにかして見る
        bool b_IsSend = false;

        // -1 stands for the player's own daimyo, read from GvGDataStore.
        if (toDaimyoId == -1)
        {
            toDaimyoId = GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId;
        }

        var senderName = Message.GetMessage(409);

        // The message is sent live only when an object named ChatWindow with a ChatNetworkClient
        // is found. Otherwise b_IsSend stays false and the message is stored through
        // GvGDataStore.insertChatAsync instead.
        GameObject t_chatWindow = GameObject.Find("ChatWindow");
        if (t_chatWindow != null)
        {
            ChatNetworkClient t_ChatNetworkClient = t_chatWindow.GetComponent<ChatNetworkClient>();

            if (t_ChatNetworkClient != null) 
            {
                var senderData = new ChatMessageSenderData();
                senderData.Name = senderName;
                senderData.DaimyoId = toDaimyoId;        //通知される側の大名ID
                // A BusyoSpriteResourceId of 0 makes ChatCellView show the DaimyoId crest, which
                // here is the notified daimyo's.
                senderData.BusyoSpriteResourceId = 0;
                senderData.UserId = string.Empty;

                var data = new ChatMessageData();
                data.SenderData = senderData;
                data.Message = message;
                data.SendDateTime = System.DateTime.Now;
                data.SendTime = data.SendDateTime.ToString(SEND_TIME_FORMAT);

                // For the own daimyo the message goes on the client's default guild channel. For
                // any other daimyo the client first subscribes to that daimyo's guild channel and
                // then publishes there.
                if (toDaimyoId == GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId)
                {
                    t_ChatNetworkClient.PublishMessage(data);
                }
                else
                {
                    string t_channel = ChatNetworkClient.GetGuildChatChannelName(toDaimyoId);
                    t_ChatNetworkClient.AddSubscribe(t_channel);
                    t_ChatNetworkClient.PublishMessage(t_channel, toDaimyoId, data, false);
                }

                b_IsSend = true;
            }
        }

        if (!b_IsSend)
        {
            // The fallback passes the notified daimyo's guild channel name along with the same
            // sender name, text and local time.
            GvGDataStore.insertChatAsync(ChatNetworkClient.GetGuildChatChannelName(toDaimyoId), string.Empty, senderName, 0, toDaimyoId, message, System.DateTime.Now);
        }
    }
}
