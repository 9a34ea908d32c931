// Plain stand-in for Photon Chat (c. 2017; ExitGames.Client.Photon.Chat.ChatClient), written from the game's calls.
// The chat server lives in this process; everything a client receives is delivered inside its Service().
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatClient
	{
		private const int STATUS_OFFLINE = 0, STATUS_ONLINE = 2;

		// 処理内のチャットサーバー: 接続中の利用者 (userId 別) とチャンネルの購読者
		private static readonly Dictionary<string, ChatClient> users = new Dictionary<string, ChatClient>();
		private static readonly Dictionary<string, List<ChatClient>> subscribers = new Dictionary<string, List<ChatClient>>();

		internal static void reset()
		{
			users.Clear();
			subscribers.Clear();
		}

		private readonly IChatClientListener listener;
		private readonly Queue<Action> incoming = new Queue<Action>();
		private readonly List<string> friends = new List<string>();
		private string userId;
		private int status;
		private bool connected;

		public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
		public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel>();

		/// <summary>
		/// This stub ignores the protocol argument, while in Photon Chat it chooses the transport
		/// the client uses to reach the servers.
		/// </summary>
		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			this.listener = listener;
		}

		// 接続すると online (2) になり、自分を友達にしている人に届く
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			// The user id in authValues is the only thing Connect reads. appId and appVersion are
			// ignored and the call always returns true, while Photon Chat sends them to its
			// servers to authenticate the application.
			userId = authValues.userId;
			connected = true;
			users[userId] = this;
			status = STATUS_ONLINE;
			notifyFriends();
			incoming.Enqueue(listener.OnConnected);
			return true;
		}

		public void Disconnect()
		{
			if (!connected) return;
			connected = false;
			foreach (List<ChatClient> list in subscribers.Values) list.Remove(this);
			status = STATUS_OFFLINE;
			notifyFriends();
			users.Remove(userId);
			incoming.Enqueue(listener.OnDisconnected);
		}

		// この呼び出しの前に届いていた分を listener に渡す
		public void Service()
		{
			for (int n = incoming.Count; n > 0; n--) incoming.Dequeue()();
		}

		public bool Subscribe(string[] channels)
		{
			if (!connected) return false;
			foreach (string ch in channels) {
				List<ChatClient> list;
				if (!subscribers.TryGetValue(ch, out list)) subscribers[ch] = list = new List<ChatClient>();
				if (!list.Contains(this)) list.Add(this);
			}
			incoming.Enqueue(() => {
				foreach (string ch in channels) if (!PublicChannels.ContainsKey(ch)) PublicChannels[ch] = new ChatChannel();
				listener.OnSubscribed(channels, channels.Select(ch => true).ToArray());
			});
			return true;
		}

		public bool Unsubscribe(string[] channels)
		{
			if (!connected) return false;
			foreach (string ch in channels) {
				List<ChatClient> list;
				if (subscribers.TryGetValue(ch, out list)) list.Remove(this);
			}
			incoming.Enqueue(() => {
				foreach (string ch in channels) PublicChannels.Remove(ch);
				listener.OnUnsubscribed(channels);
			});
			return true;
		}

		// チャンネルの購読者全員 (自分も) に届き、各自の PublicChannels[channel].Messages に残る
		public bool PublishMessage(string channelName, object message, bool forwardAsWebhook = false)
		{
			if (!connected) return false;
			string sender = userId;
			List<ChatClient> list;
			if (!subscribers.TryGetValue(channelName, out list)) return true;
			foreach (ChatClient c in list) {
				c.incoming.Enqueue(() => {
					ChatChannel ch;
					if (!c.PublicChannels.TryGetValue(channelName, out ch)) return;
					ch.Messages.Add(message);
					c.listener.OnGetMessages(channelName, new[] { sender }, new[] { message });
				});
			}
			return true;
		}

		// 相手 (接続中なら) と自分に届き、それぞれ "{自分}:{相手}" の PrivateChannels に残る
		public bool SendPrivateMessage(string target, object message, bool forwardAsWebhook = false)
		{
			if (!connected) return false;
			deliverPrivate(this, target, message);
			ChatClient to;
			if (target != userId && users.TryGetValue(target, out to)) deliverPrivate(to, userId, message);
			return true;
		}

		private void deliverPrivate(ChatClient c, string other, object message)
		{
			string sender = userId;
			c.incoming.Enqueue(() => {
				string channelName = c.GetPrivateChannelNameByUser(other);
				ChatChannel ch;
				if (!c.PrivateChannels.TryGetValue(channelName, out ch)) c.PrivateChannels[channelName] = ch = new ChatChannel();
				ch.Messages.Add(message);
				c.listener.OnPrivateMessage(sender, message, channelName);
			});
		}

		public string GetPrivateChannelNameByUser(string userName)
		{
			return userId + ":" + userName;
		}

		// 友達に加えると、接続中の友達の今の状態が届く
		public bool AddFriends(string[] friends)
		{
			if (!connected) return false;
			foreach (string f in friends) {
				if (!this.friends.Contains(f)) this.friends.Add(f);
				ChatClient c;
				if (users.TryGetValue(f, out c)) {
					int s = c.status;
					incoming.Enqueue(() => listener.OnStatusUpdate(f, s, false, null));
				}
			}
			return true;
		}

		public bool RemoveFriends(string[] friends)
		{
			if (!connected) return false;
			foreach (string f in friends) this.friends.Remove(f);
			return true;
		}

		public bool SetOnlineStatus(int status)
		{
			if (!connected) return false;
			this.status = status;
			notifyFriends();
			return true;
		}

		// 自分を友達にしている接続中の人に自分の状態を届ける
		private void notifyFriends()
		{
			string u = userId;
			int s = status;
			foreach (ChatClient c in users.Values) {
				if (c != this && c.friends.Contains(u)) c.incoming.Enqueue(() => c.listener.OnStatusUpdate(u, s, false, null));
			}
		}
	}
}
