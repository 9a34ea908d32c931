using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using EventExtension;
using ExitGames.Client.Photon;
using NCMB;
using UnityEngine;
using DebugLevel = ExitGames.Client.Photon.DebugLevel;

namespace GameChat
{
    /// <summary>
    /// Bridges the game to Photon Chat: connects, keeps the candidate lists for private, espionage
    /// and negotiation chats, merges cloud-stored history with live channel caches, and raises
    /// events for incoming messages.
    /// </summary>
    public class ChatNetworkClient : MonoBehaviour, IChatClientListener
    {
        private const int
            STATUS_ONLINE = 2,
            STATUS_OFFLINE = 0;
        private ChatClient _chatClient;
        private ChatClient ChatClient
        {
            get
            {
                // Created lazily on first use, so every member that goes through this property
                // shares one client instance.
                return _chatClient ?? (_chatClient = new ChatClient(this, ConnectionProtocol.Udp));
            }
        }
        
        public event Action<ChatMessageData> OnReceiveMessage;
        public event Action<string, ChatMessageData> OnReceiveOtherGuildMessage;
        public event Action<string, ChatMessageData> OnReceivePrivateMessage;
        public event Action<string> OnChatLogUpdated;
        
        // チャットに表示する対象のユーザと他勢力リスト
        private List<ChatOtherGuildData> _targetGuildCandidateList = new List<ChatOtherGuildData>();
        private List<ChatTargetUserData> _targetUserCandidateList = new List<ChatTargetUserData>();
        private string _guildChannelName;
        private int _daimyoId;
        private string _userId;
        // 選択されている言語
        private int _langId;
        private Dictionary<string, ChatMessageData[]> _messageLogDictionary = new Dictionary<string, ChatMessageData[]>();
        
        public void SetLang(int langId) {
            _langId = langId;
        }

        public void Connect(int daimyoId, string userId)
        {
            // 固定の APP ID でよい
            ChatClient.Connect(PhotonNetwork.PhotonServerSettings.ChatAppID, "1.0",
                new AuthenticationValues(userId));
            _guildChannelName = GetGuildChatChannelName(daimyoId);
            _daimyoId = daimyoId;
            _userId = userId;
        }
        
        // 所属大名の勢力へメッセージを流す
        public void PublishMessage(ChatMessageData message)
        {
            PublishMessage(_guildChannelName, _daimyoId, message);
        }

        public void PublishMessage(string guildChatChannelName, int daimyoId, ChatMessageData message, bool isIgnoreStore = false)
        {
            if (!isIgnoreStore)
            {
                StoreChatData(guildChatChannelName, message);
            }
            ChatClient.PublishMessage(guildChatChannelName, message.Serialize(), false);
        }
        
        // 特定の userId へメッセージを送信する
        public void SendPrivateMessage(string targetId, ChatMessageData message, bool isIgnoreStore = false)
        {
            if (!isIgnoreStore)
            {
                StoreChatData(GetLogKeyPrivateChat(_userId, targetId), message);
            }
            ChatClient.SendPrivateMessage(targetId, message.Serialize(), false);
        }

        private void StoreChatData(string logkey, ChatMessageData message)
        {
            GvGDataStore.insertChatAsync(logkey, message.SenderData.UserId, message.SenderData.Name,
                message.SenderData.BusyoSpriteResourceId,
                message.SenderData.DaimyoId, message.Message, message.SendDateTime);
        }

        // userIdを元に送られてくるychatに使用されるチャンネル名を返却する
        public string GetPrivateMessageChannelName(string userId)
        {
            return GvGDataStore.getDBTableName(ChatClient.GetPrivateChannelNameByUser(userId));
        }

        // 2つのUIDからPrivateChannelに使用する名称を返却する(大小関係は名称を辞書的に比較した順序になる)
        public static string GetLogKeyPrivateChat(string fromUserId, string toUserId)
        {
            // The result is ordered so both participants derive the same key. For "b" and "a",
            // comp is positive, so small is "b", big is "a" and the key is "b:a"; from the other
            // side it is also "b:a".
            var comp = fromUserId.CompareTo(toUserId);
            var small = comp < 0 ? toUserId : fromUserId;
            var big = comp < 0 ? fromUserId : toUserId;
            return $"{small}:{big}";
        }
        
        // PrivateChannelのログキーから自分以外のUIDを返却する
        public static string GetPrivateChatTargetUserId(string myUserId, string logKey)
        {
            // Returns the first id that differs from myUserId, or null when every part equals it,
            // such as a key made from one user talking to themself.
            var userIds = logKey.Split(':');
            foreach (var userId in userIds)
            {
                if (userId != myUserId)
                {
                    return userId;
                }
            }
            return null;
        }
        
        // チャット対象になる贈答の一覧を取得する
        public IEnumerator FetchChatTargetChandidateList(Action<IList<ChatTargetUserData>, IList<ChatOtherGuildData>> callback)
        {
            IList<ChatTargetUserData> userDataList = null;
            IList<ChatOtherGuildData> guildDataList = null;
            // Both fetches are started before either is awaited, so they run at the same time; the
            // callback fires only after both have finished.
            var userListCoroutine = StartCoroutine(FetchPrivateChatUserCandidateList(data =>
            {
                userDataList = data;
            }));
            var guildListCoroutine = StartCoroutine(FetchBouryakuGuildChatCandidateList(data => {
                guildDataList = data;
            }));

            yield return userListCoroutine;
            yield return guildListCoroutine;
            
            callback(userDataList, guildDataList);
        }
        
        // プライベートチャット対象になるユーザリストを取得する
        public IEnumerator FetchPrivateChatUserCandidateList(Action<IList<ChatTargetUserData>> callback)
        {
            bool isComplete = false;
            // On error the callback gets an empty array and the candidate list is left as it was.
            GvGDataStore.getPlayerListAsync(_daimyoId, 0,  (e, dataList) => {
                if (e != null) {
                    Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                    callback(new ChatTargetUserData[]{});
                }
                else
                {
                    // CPU players are dropped so only human players become private chat
                    // candidates.
                    RegisterUserList(dataList.Where(x => !x.IsCPU).ToArray());
                    // チャットチャンネルの未読表示がずれてしまうので、一度更新
                    foreach (var chatTargetUserData in _targetUserCandidateList)
                    {
                        var privateMessageChannelName = GetPrivateMessageChannelName(chatTargetUserData.UserId);
                        ChatMessageStateManager.getInstance().RegisterUpdateAction(
                            privateMessageChannelName,
                            GvGAlertImage.getAction("Canvas/ChatWindow/Content/ChatView/Header/ChangeChatButtonPrivate"));
                    }
                    
                    callback(_targetUserCandidateList);
                }
                // Set on both paths so the WaitUntil below always ends once the backend answers.
                isComplete = true;
            });
            
            yield return new WaitUntil(() => isComplete);
        }
        
        // 忍チャットのリストを取得する
        public IEnumerator FetchBouryakuGuildChatCandidateList(Action<IList<ChatOtherGuildData>> callback)
        {
            var isComplete = false;
            // The sender daimyo id is read from the GvGDataStore scene object, not from _daimyoId
            // set in Connect.
            var myDaimyoId = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.GvGDaimyoId;
            // 大名IDがダブッているものは除外する
            GvGDataStore.getInstance().getMyGvGBouryakuList(string.Empty, 0, myDaimyoId, "Chouhou", 0, (e, dataList) =>
            {
                if (e != null) {
                    Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                    callback(new ChatOtherGuildData[]{});
                    isComplete = true;
                }
                else
                {
                    // The set is filled inside Select while Where still checks it. Because LINQ
                    // evaluates lazily one element at a time, a later row with an already seen
                    // target daimyo is skipped.
                    var ids = new HashSet<int>();
                    var guildList = dataList
                        .Where(x => !ids.Contains(x.ToGvGDaimyoId) && x.ToGvGDaimyoId != _daimyoId)
                        .Select(x => {
                            ids.Add(x.ToGvGDaimyoId);
                            var daimyo = new Daimyo();
                            return new ChatOtherGuildData() {
                                Name = daimyo.getClanName(x.ToGvGDaimyoId, _langId),
                                DaimyoId = x.ToGvGDaimyoId,
                                Type = ChatOtherGuildData.ChatType.Espionage,
                                GuildChatName = ChatOtherGuildData.GetGuildChatName(
                                    ChatOtherGuildData.ChatType.Espionage,
                                    x.FromGvGDaimyoId,
                                    x.ToGvGDaimyoId)
                            };
                        })
                        .ToArray();
                    // Passing an empty array adds nothing and drops only the espionage candidates;
                    // the negotiation ones stay in place.
                    RegisterOtherGuildList(guildList, ChatOtherGuildData.ChatType.Espionage);

                    foreach (var chatOtherGuildData in _targetGuildCandidateList.Where(x => x.Type == ChatOtherGuildData.ChatType.Espionage))
                    {
                        ChatMessageStateManager.getInstance().RegisterUpdateAction(chatOtherGuildData.GuildChatName,
                            GvGAlertImage.getAction("Canvas/ChatWindow/Content/ChatView/Header/ChangeChatButtonBouryaku"));
                    }

                    callback(_targetGuildCandidateList);
                    isComplete = true;
                }
            });

            yield return new WaitUntil(() => isComplete);
        }
        
        // 交渉チャットのリストを取得する
        public IEnumerator FetchNegotiationGuildChatCandidateList(Action<IList<ChatOtherGuildData>> callback)
        {
            var isComplete = false;
            GvGDataStore.getInstance().getGvGGaikouList(_daimyoId, GvGGaikou.Type.Kousyou, (e, dataList) => {
                if (e != null) {
                    Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                    callback(new ChatOtherGuildData[]{});
                    isComplete = true;
                }
                else
                {
                    var ids = new HashSet<int>();
                    // Picks the other party's daimyo id whichever side this daimyo is on. For
                    // from=3, to=7 and _daimyoId=7, it returns 3.
                    Func<GvGGaikou, int> getDaimyoIdFunc = x => x.ToGvGDaimyoId != _daimyoId
                        ? x.ToGvGDaimyoId
                        : x.FromGvGDaimyoId;
                    var guildList = dataList
                        .Where(x => !ids.Contains(getDaimyoIdFunc(x)))
                        .Select(x => {
                            var daimyo = new Daimyo();
                            var daimyoId = getDaimyoIdFunc(x);
                            ids.Add(daimyoId);
                            return new ChatOtherGuildData() {
                                Name = daimyo.getClanName(daimyoId, _langId),
                                DaimyoId = daimyoId,
                                Type = ChatOtherGuildData.ChatType.Negotiation,
                                GuildChatName = ChatOtherGuildData.GetGuildChatName(ChatOtherGuildData.ChatType.Negotiation, x.FromGvGDaimyoId, x.ToGvGDaimyoId)
                            };
                        })
                        .ToArray();
                    RegisterOtherGuildList(guildList, ChatOtherGuildData.ChatType.Negotiation);

                    foreach (var chatOtherGuildData in _targetGuildCandidateList.Where(x => x.Type == ChatOtherGuildData.ChatType.Negotiation))
                    {
                        ChatMessageStateManager.getInstance().RegisterUpdateAction(chatOtherGuildData.GuildChatName,
                            GvGAlertImage.getAction("Canvas/ChatWindow/Content/ChatView/Header/ChangeChatButtonNegotiation"));
                    }

                    callback(_targetGuildCandidateList);
                    isComplete = true;
                }
            });

            yield return new WaitUntil(() => isComplete);
        }

        // 取得したユーザのリストを元にチャットの候補となるオブジェクトを更新する
        private void RegisterUserList(IList<GvGPlayer> userList)
        {
            // The local user is excluded so nobody is offered a private chat with themself.
            var newTargetUserCandidates = userList.Where(x => x.UserId != _userId);
            var oldTargetUserCandidates = _targetUserCandidateList;
                    
            // 今回取得した情報で過去存在しなかったユーザ
            var addUsers = newTargetUserCandidates
                .Where(x => oldTargetUserCandidates.All(y => x.UserId != y.UserId))
                .ToArray();
            // 過去存在していたが、今回取得した情報で存在しなかったユーザ
            var removeUsers = oldTargetUserCandidates
                .Where(x => newTargetUserCandidates.All(y => x.UserId != y.UserId))
                .ToArray();

            // 存在しなくなったユーザをフレンド登録から削除する
            if (0 < removeUsers.Length)
            {
                // This uses the backing field directly, so it needs a prior Connect to have
                // created the client.
                _chatClient.RemoveFriends(removeUsers.Select(x => x.UserId).ToArray());
                foreach (var removeUser in removeUsers)
                {
                    // Removing by reference works because removeUsers holds elements taken from
                    // this same list.
                    _targetUserCandidateList.Remove(removeUser);
                }
            }

            // 増加したユーザをフレンド登録する
            if (0 < addUsers.Length)
            {
                var userIds = addUsers.Select(x => x.UserId).ToArray();
                // フレンド登録
                _chatClient.AddFriends(userIds);
                
                // 候補リストを追加
                _targetUserCandidateList.AddRange(addUsers.Select(x => new ChatTargetUserData()
                {
                    Name = x.UserName,
                    UserId = x.UserId,
                    BusyoSpriteResourceId = x.GvGBusyoId,
                }));
                
                // オンラインのステータスを送る
                _chatClient.SetOnlineStatus(STATUS_ONLINE);
                
                // 追加されたユーザとのチャットログを取得する
                foreach (var userId in userIds)
                {
                    // すでにname -> chatolog 取得済みなら無視
                    var channelName = GetPrivateMessageChannelName(userId);
                    // A cached log is never refetched; CacheChatLog also keeps the first entry
                    // stored for a key.
                    if (_messageLogDictionary.ContainsKey(channelName))
                    {
                        continue;
                    }
                    // 取得・保存
                    GvGDataStore.getChat(GetLogKeyPrivateChat(_userId, userId), (e, messageList) => {
                        CacheChatLog(channelName, e, messageList);
                    });
                }
            }
        }
        
        private void RegisterOtherGuildList(IList<ChatOtherGuildData> guildList, ChatOtherGuildData.ChatType type)
        {
            // 購読していなかったので、値が追加された別の大名家候補チャンネル
            var addGuildList = guildList
                .Where(x => _targetGuildCandidateList.All(y => x.Type != y.Type || y.DaimyoId != x.DaimyoId))
                .ToArray();
            
            // 同じ種類のリストに存在していたが、値が消えてしまった、もしくは変わってしまった別の大名家候補チャンネル
            var removeGuildList = _targetGuildCandidateList
                .Where(x => x.Type == type && guildList.All(y => y.DaimyoId != x.DaimyoId))
                .ToArray();

            if (0 < addGuildList.Length)
            {
                _targetGuildCandidateList.AddRange(addGuildList);

                // 追加した大名家候補との過去チャットログを取得する
                foreach (var chatOtherGuildData in addGuildList)
                {
                    // 取得
                    var channelName = chatOtherGuildData.GuildChatName;
                    GvGDataStore.getChat(channelName, (e, messageList) => {
                        // History is cached before subscribing, so stored messages come before
                        // live ones in GetChannelLog.
                        StartSubscribe(channelName, e, messageList);
                    });
                }
            }
            
            if (0 < removeGuildList.Length)
            {
                // リストから削除
                foreach (var chatOtherGuildData in removeGuildList)
                {
                    _targetGuildCandidateList.Remove(chatOtherGuildData);
                }
                // 購読を解除する
                ChatClient.Unsubscribe(removeGuildList.Select(x => x.GuildChatName).ToArray());
            }
        }

        /// <summary>
        /// Returns stored history followed by messages still held in the Photon channel cache. A
        /// missing or empty channel returns only the history, and an unknown name gives an empty
        /// array.
        /// </summary>
        private ChatMessageData[] GetChannelLog(string channelName, Dictionary<string, ChatChannel> channels)
        {
            var messages = new List<ChatMessageData>();
            // 過去ログの追加
            if (_messageLogDictionary.ContainsKey(channelName))
            {
                messages.AddRange(_messageLogDictionary[channelName]);
            }
            
            if (!channels.ContainsKey(channelName) || channels[channelName] == null || channels[channelName].Messages == null)
            {
                return messages.ToArray();
            }
            var serializedMessages = channels[channelName].Messages;
            // まだBack Noticeにデータが流れていないだけでキャッシュされている内容を追加
            messages.AddRange(serializedMessages
                .Select(x =>
                {
                    var serializedMessage = (string) x;
                    return JsonUtility.FromJson<ChatMessageData>(serializedMessage);
                }));
            return messages.ToArray();
        }

        public ChatMessageData[] GetGuildChannelLog()
        {
            return GetChannelLog(_guildChannelName, ChatClient.PublicChannels);
        }

        public ChatMessageData[] GetPrivateChannelLog(string targetUserId)
        {
            var channelName = ChatClient.GetPrivateChannelNameByUser(targetUserId);
            return GetChannelLog(channelName, ChatClient.PrivateChannels);
        }
        
        public ChatMessageData[] GetOtherGuildCannelLog(string channelName)
        {
            return GetChannelLog(channelName, ChatClient.PublicChannels);
        }

        private ChatTargetUserData GetTargetUserCandidate(string userId)
        {
           return _targetUserCandidateList.Find(x => x.UserId == userId);
        }
        
        // 定期的に通信を行うために必須
        public void Update()
        {
            // Photon Chat sends and receives only while Service is called, so this must run every
            // frame.
            ChatClient.Service();
        }

        // チャットを切断する
        public void OnDestroy()
        {
            ChatClient.Disconnect();
        }

        // アプリケーションが終了する際にチャットを切断する
        public void OnApplicationQuit()
        {
            ChatClient.Disconnect();
        }

        // 大名IDから勢力チャットのチャンネル名を返す
        public static string GetGuildChatChannelName(int daimyoId)
        {
            return GvGDataStore.getDBTableName(daimyoId.ToString());
        }

        private static ChatMessageData ConvertMessage(GvGChat chatDataLog)
        {
            // Adds the local UTC offset to the stored timestamp. With a stored time of 03:00 and
            // an offset of +09:00, the displayed time is 12:00.
            var sendDateTime = chatDataLog.CreateDate + DateTimeOffset.Now.Offset;
            return new ChatMessageData() {
                Message = chatDataLog.Message,
                SendDateTime = sendDateTime,
                SendTime = sendDateTime.ToString(ChatController.SEND_TIME_FORMAT),
                SenderData = new ChatMessageSenderData()
                {
                    Name = chatDataLog.UserName,
                    BusyoSpriteResourceId = chatDataLog.GvGBusyoId,
                    UserId = chatDataLog.UserId,
                    DaimyoId = chatDataLog.GvGDaimyoId
                },
            };
        }

        private void StartSubscribe(string guildChannelName, NCMBException e, IList<GvGChat> messageList)
        {
            CacheChatLog(guildChannelName, e, messageList);
            
            ChatClient.Subscribe(new [] { guildChannelName });
            ChatMessageStateManager.getInstance().RegisterUpdateAction(guildChannelName, GvGAlertImage.getAction("Canvas/Panel/Chat"));
            // The arrival notice goes out only for this player's own faction channel, and only
            // while the new-entry key exists.
            if (guildChannelName == GetGuildChatChannelName(GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId) 
                && PreviewLabs.PlayerPrefs.HasKey(GvGConsts.Key.newEntryUserGvG))
            {
                // The key is deleted and flushed before sending, so the notice is sent once even
                // if the channel is subscribed again.
                PreviewLabs.PlayerPrefs.DeleteKey(GvGConsts.Key.newEntryUserGvG);
                PreviewLabs.PlayerPrefs.Flush(false);

                //サーバーに新規登録告知メッセージを送信
                ChatController.SendNotifyMessage(string.Format(Message.GetMessage(422), GvGDataStore.getInstance().MyGvGPlayer.UserName, Daimyo.getClanName(GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId)), -1);
            }
        }

        private void CacheChatLog(string channelName, NCMBException e, IList<GvGChat> messageList)
        {
            // On error nothing is cached and no update event fires, so a later fetch can still
            // fill the log.
            if (e == null)
            {
                if (!_messageLogDictionary.ContainsKey(channelName))
                {
                    _messageLogDictionary.Add(
                        channelName,
                        messageList.OrderBy(x => x.CreateDate).Select(ConvertMessage).ToArray()
                    );
                }
                OnChatLogUpdated.SafeInvoke(channelName);
            }
        }

        // 他勢力のチャンネルを追加する購読を行う
        public void AddSubscribe(string channelName)
        {
            ChatClient.Subscribe(new [] { channelName });
        }
        
        public void DebugReturn(DebugLevel level, string message)
        {
            Debug.Log($"[chat] {level} {message}");
        }

        public void OnChatStateChange(ChatState state)
        {
        }

        public void OnConnected()
        {
            Debug.Log("[chat] connected start subscribe");
            
            // ターゲットリスト取得
            StartCoroutine(FetchPrivateChatUserCandidateList(_ => {}));
            StartCoroutine(FetchBouryakuGuildChatCandidateList(_ => {}));
            
            // 勢力チャットのログ取得後に購読する
            GvGDataStore.getChat(_guildChannelName, (e, messageList) => {
                StartSubscribe(_guildChannelName, e, messageList);
            });
        }

        public void OnDisconnected()
        {
            Debug.Log("[chat] disconnected");
        }
        
        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            // 大名チャンネル
            if (channelName == _guildChannelName)
            {
                foreach (string message in messages)
                {
                    var data = ChatMessageData.Deserialize(message);
                    OnReceiveMessage.SafeInvoke(data);
                }
            }
            // 他勢力チャンネル
            else
            {
                foreach (string message in messages)
                {
                    var data = ChatMessageData.Deserialize(message);
                    OnReceiveOtherGuildMessage.SafeInvoke(channelName, data);
                }
            }
            
            
            // The channel is marked read and its button refreshed. The faction button is refreshed
            // too, for any other channel.
            ChatMessageStateManager.SetState(channelName, false);
            Debug.Log("OnGetMessages:" + channelName);
            ChatMessageStateManager.getInstance().UpdateButton(channelName);
            if (channelName != _guildChannelName)
            {
                ChatMessageStateManager.getInstance().UpdateButton(_guildChannelName);
            }
        }

        public void OnPrivateMessage(string sender, object message, string channelName)
        {
            var data = ChatMessageData.Deserialize((string) message);
            OnReceivePrivateMessage.SafeInvoke(channelName, data);
            Debug.Log("OnPrivateMessage:" + channelName);
            ChatMessageStateManager.SetState(channelName, false);
            ChatMessageStateManager.getInstance().UpdateButton(channelName);
            ChatMessageStateManager.getInstance().UpdateButton(_guildChannelName);
        }

        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
            Debug.LogFormat("on status update {0} {1}", user, status);
            // Any status other than online, including away-type values, counts as offline.
            var isOnline = status == STATUS_ONLINE;
            var target = GetTargetUserCandidate(user);
            // Status updates from users who are not candidates are ignored.
            if (target == null)
            {
                return;
            }
            target.IsOnline = isOnline;
        }

        public void OnSubscribed(string[] channels, bool[] results)
        {
            Debug.Log($"[chat]subscribed {string.Join(",", channels)} {string.Join(",", Array.ConvertAll(results, x=>x.ToString()))}");
        }

        public void OnUnsubscribed(string[] channels)
        {
            Debug.Log($"[chat]unsubscribed {string.Join(",", channels)}");
        }
    }

    [Serializable]
    public class ChatOtherGuildData
    {
        public enum ChatType
        {
            Espionage,
            Negotiation,
        }
        
        public string Name;
        public int DaimyoId;
        public string GuildChatName;
        public ChatType Type;

        // 忍の場合はチャットは見れても送信は行えない
        public bool IsReadonly {
            get { return Type == ChatType.Espionage; }
        }

        public static string GetGuildChatName(ChatType type, int myDaimyoId, int targetDaimyoId) {
            if (type == ChatType.Espionage) {
                return ChatNetworkClient.GetGuildChatChannelName(targetDaimyoId);
            }
            
            // Max first, then min, so both sides get the same name. Ids 4 and 9 give "9$4".
            var maxId = Mathf.Max(myDaimyoId, targetDaimyoId);
            var minId = Mathf.Min(myDaimyoId, targetDaimyoId);
            return string.Format("{0}${1}", maxId, minId);
        }
    }
}
