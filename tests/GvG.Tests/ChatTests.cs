// The chat jobs: the clan log, clan chat, private, espionage and negotiation chat, notices, unread badges.
using System;
using System.Collections.Generic;
using System.Linq;
using GameChat;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one at a time; these all drive the same GameHost and Engine,
/// so they must not run in parallel.
/// </summary>
[Collection("engine")]
public class ChatTests
{
	const string Win = "Canvas/ChatWindow/Content";
	const string Header = Win + "/ChatView/Header/";

	// 初参陣 (武田家) で地図が開き, チャットがつながるまで. before: 参陣前に店に置くもの
	static void Join(Action before = null)
	{
		GameHost.Start();
		// The board is up after two seconds. before runs next and ahead of GameHost.Join, so
		// whatever it stores is already there when the map and chat load.
		GameHost.Run(2);
		before?.Invoke();
		GameHost.Join();
	}

	static void Say(string text)
	{
		GameHost.Click(Win + "/OpenInput");
		GameHost.Run(0.2f);
		GameHost.Type(Win + "/InputChatMessageView/InputField", text);
		GameHost.Click(Win + "/InputChatMessageView/Send");
		GameHost.Run(0.5f);
	}

	// 開いている一覧から選ぶ
	static void Pick(string button, string cell)
	{
		GameHost.Click(Header + button);
		GameHost.Run(0.5f);
		GameHost.Click(Win + "/ChatSelectView/List/" + cell);
		GameHost.Run(0.2f);
	}

	static string[] Shown()
	{
		// Children are read in hierarchy order, so this is the window's order, oldest first. A
		// child without messageText throws.
		return GameHost.Find(Win + "/Messages").transform.Cast<Transform>().Select(t => t.Find("messageText").GetComponent<UnityEngine.UI.Text>().text).ToArray();
	}

	static List<GvGChat> Rows(string channel)
	{
		List<GvGChat> rows = null;
		GvGDataStore.getChat(channel, (e, l) => rows = l);
		// The read finishes inside this run. If the callback has not fired by then, null is
		// returned.
		GameHost.Run(0.2f);
		return rows;
	}

	static bool Badge(string path) { return GameHost.Find(path + "/Alert").activeSelf; }

	[Fact]
	public void TheClanLogLoadsAndANewMemberIsAnnouncedOnce()
	{
		// 窓が閉じている間の ChangeChat はスクロールしない (止まった窓でコルーチンを始めない)
		Join(() => GvGDataStore.insertChatAsync("3", "cpu03001", "山県昌景", 0, 3, "甲斐を守れ", DateTime.Now));
		string notice = "藤吉郎が武田家に加わりました。";
		// The row stored before joining comes first, then the join notice, which is also the
		// newest row in the store.
		Assert.Equal(new[] { "甲斐を守れ", notice }, Shown());
		Assert.Equal(notice, Rows("3")[0].Message);
		// The key is gone once the notice is sent, which keeps the announcement to one.
		Assert.False(PreviewLabs.PlayerPrefs.HasKey(GvGConsts.Key.newEntryUserGvG));
		Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("[Error]"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClanChatSendsTypedTextAndRefusesBlank()
	{
		Join();
		GameHost.Click("Canvas/Panel/Chat");
		Say("   ");
		// Spaces alone count as blank: the input stays open and the channel still holds only the
		// join notice.
		Assert.True(GameHost.Find(Win + "/InputChatMessageView").activeSelf);
		Assert.Single(Rows("3"));
		GameHost.Type(Win + "/InputChatMessageView/InputField", "よろしく");
		GameHost.Click(Win + "/InputChatMessageView/Send");
		GameHost.Run(0.5f);
		Assert.Equal("よろしく", Shown().Last());
		GvGChat row = Rows("3")[0];
		Assert.Equal(("user0001aa", "藤吉郎", 14, "よろしく"), (row.UserId, row.UserName, row.GvGBusyoId, row.Message));
		Assert.False(GameHost.Find(Win + "/InputChatMessageView").activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PrivateChatWithAMemberShowsOnlineStatusAndBothSides()
	{
		Join();
		GvGDataStore.getInstance().InsertGvGPlayer("user0002bb", "山本勘助", 13, 3, 1340, 89, 84, 84, null);
		ChatNetworkClient peer = new GameObject("Peer").AddComponent<ChatNetworkClient>();
		peer.Connect(3, "user0002bb");
		GameHost.Click("Canvas/Panel/Chat");
		// The cell name puts the player's id first; the stored channel below puts the peer's id
		// first.
		Pick("ChangeChatButtonPrivate", "user0001aa:user0002bb");
		Assert.Equal("山本勘助", GameHost.Text(Win + "/ChatName"));
		Assert.Equal(ChatSelectCellView.GetOnlineStatusText(true), GameHost.Text(Win + "/OnlineStatus"));
		Say("内密に");
		peer.SendPrivateMessage("user0001aa", new ChatMessageData { Message = "承知", SenderData = new ChatMessageSenderData { Name = "山本勘助", UserId = "user0002bb" } });
		GameHost.Run(0.5f);
		Assert.Equal(new[] { "内密に", "承知" }, Shown());
		// The store returns newest first, the reverse of the window.
		Assert.Equal(new[] { "承知", "内密に" }, Rows("user0002bb:user0001aa").Select(r => r.Message));
		UnityEngine.Object.Destroy(peer.gameObject);
		GameHost.Run(0.3f);
		Assert.Equal(ChatSelectCellView.GetOnlineStatusText(false), GameHost.Text(Win + "/OnlineStatus"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EspionageChatShowsTheScoutedClanReadOnly()
	{
		Join(() => {
			GvGDataStore.InsertBouryakuAsync("user0001aa", "", GvGBouryaku.Type.Chouhou, 3, 1, 84, 2);
			GvGDataStore.insertChatAsync("1", "cpu01001", "柴田勝家", 0, 1, "美濃を固めよ", DateTime.Now);
		});
		GameHost.Click("Canvas/Panel/Chat");
		Pick("ChangeChatButtonBouryaku", "ChatSelectCellBouryaku(Clone)");
		Assert.Equal(new[] { "美濃を固めよ" }, Shown());
		Assert.Equal("諜報対象を選択へ戻る", GameHost.Text(Win + "/BackButton/Text"));
		// Input is disabled because the scouted clan's chat is read-only.
		Assert.False(GameHost.Find(Win + "/OpenInput").GetComponent<UnityEngine.UI.Button>().interactable);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NegotiationChatUsesTheMaxDollarMinChannel()
	{
		Join(() => GvGDataStore.InsertGaikouAsync("cpu02001", GvGGaikou.Type.Kousyou, 2, 3));
		GameHost.Click("Canvas/Panel/Chat");
		Pick("ChangeChatButtonNegotiation", "ChatSelectCellNegotiation(Clone)");
		Say("和睦の条件を示されよ");
		Assert.Equal(new[] { "和睦の条件を示されよ" }, Shown());
		// The larger daimyo id goes first: clans 3 and 2 give "3$2".
		Assert.Equal("和睦の条件を示されよ", Rows("3$2").Single().Message);
		Assert.Equal(Color.white, GameHost.Find(Win + "/Messages/ChatCell(Clone)/daimyoImage").GetComponent<UnityEngine.UI.Image>().color);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnEmptyEspionageListKeepsTheNegotiationChat()
	{
		Join(() => GvGDataStore.InsertGaikouAsync("cpu02001", GvGGaikou.Type.Kousyou, 2, 3));
		GameHost.Click("Canvas/Panel/Chat");
		Pick("ChangeChatButtonNegotiation", "ChatSelectCellNegotiation(Clone)");
		Say("和睦の条件を示されよ");
		// There is no espionage row here, so this click opens an empty list; the negotiation
		// channel must survive it.
		GameHost.Click(Header + "ChangeChatButtonBouryaku");
		GameHost.Run(0.5f);
		Pick("ChangeChatButtonNegotiation", "ChatSelectCellNegotiation(Clone)");
		Assert.Equal(new[] { "和睦の条件を示されよ" }, Shown());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NoticesReachAnotherClanOrOnlyTheStoreWithoutAChatWindow()
	{
		// 参陣前はチャット窓が動いていないので店の行だけ
		Join(() => ChatController.SendNotifyMessage("徳川家へ", 2));
		Assert.Equal(("お知らせ", ""), (Rows("2").Single().UserName, Rows("2").Single().UserId));
		ChatController.SendNotifyMessage("織田家へ", 1);
		GameHost.Run(0.5f);
		Assert.Equal("織田家へ", Rows("1").Single().Message);
		ChatNetworkClient client = GameHost.Find("Canvas/ChatWindow").GetComponent<ChatNetworkClient>();
		// Once the window runs, a notice to another clan is kept in its log as well as in the
		// store.
		Assert.Equal("織田家へ", client.GetOtherGuildCannelLog("1").Single().Message);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UnreadBadgesLightOnMessagesAndClearOnClick()
	{
		// 仲間は参陣時からいる: 閉じた窓では見出しのボタンが見つからず, その登録は空になる
		Join(() => GvGDataStore.getInstance().InsertGvGPlayer("user0002bb", "山本勘助", 13, 3, 1340, 89, 84, 84, null));
		Assert.True(Badge("Canvas/Panel/Chat"));
		Assert.NotEqual(0L, ChatMessageStateManager.GetState("3"));
		GameHost.Click("Canvas/Panel/Chat");
		Assert.False(Badge("Canvas/Panel/Chat"));
		Pick("ChangeChatButtonPrivate", "user0001aa:user0002bb");
		Say("内密に");
		// Even the player's own private message lights the header button and the panel badge.
		Assert.True(Badge(Header + "ChangeChatButtonPrivate"));
		Assert.True(Badge("Canvas/Panel/Chat"));
		GameHost.Click(Header + "ChangeChatButtonPrivate");
		Assert.False(Badge(Header + "ChangeChatButtonPrivate"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ANegotiationMessageLightsOnlyTheNegotiationBadge()
	{
		Join(() => {
			GvGDataStore.InsertBouryakuAsync("user0001aa", "", GvGBouryaku.Type.Chouhou, 3, 1, 84, 2);
			GvGDataStore.InsertGaikouAsync("cpu02001", GvGGaikou.Type.Kousyou, 2, 3);
		});
		GameHost.Click("Canvas/Panel/Chat");
		Pick("ChangeChatButtonNegotiation", "ChatSelectCellNegotiation(Clone)");
		// The detour through espionage checks that the message lights only its own channel.
		Pick("ChangeChatButtonBouryaku", "ChatSelectCellBouryaku(Clone)");
		Pick("ChangeChatButtonNegotiation", "ChatSelectCellNegotiation(Clone)");
		Say("和睦の条件を示されよ");
		Assert.True(Badge(Header + "ChangeChatButtonNegotiation"));
		Assert.False(Badge(Header + "ChangeChatButtonBouryaku"));
		Assert.Empty(Engine.Errors);
	}
}
