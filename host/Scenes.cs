// The scenes the host builds (no scene files exist): each from the objects its code finds by name or path, with
// the project's components and the Inspector references the code expects.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using GameChat;

/// <summary>
/// Register must run before any scene is built by name; HostSetup.Start calls it before Enter
/// builds mainStage.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// The two GvG scenes have full builders; mainStage and pvp get only the few objects below.
		Engine.RegisterScene("gvgMain", BuildGvGMain);
		Engine.RegisterScene("gvgKassen", BuildGvGKassen);
		// mainStage holds just a Canvas and a plain SEController with 10 AudioSources.
		Engine.RegisterScene("mainStage", () => { Obj("Canvas").AddComponent<Canvas>(); SEController(10); });
		// pvp gets an SEController with one AudioSource and an empty PvPDataStore object.
		Engine.RegisterScene("pvp", () => { new GameObject("SEController").AddComponent<AudioSource>(); new GameObject("PvPDataStore"); });
		// The busyo prefab edits are made once, at registration, rather than in any scene builder.
		BusyoPrefabs();
	}

	/// <summary>An object of the scene; a placeholder grows the children and components its prefab would have.</summary>
	public static GameObject Obj(string name, GameObject parent = null, bool placeholder = true, bool active = true)
	{
		// IsPlaceholder is set in the initializer, so the flag is in place before the object is
		// parented or deactivated.
		GameObject g = new GameObject(name) { IsPlaceholder = placeholder };
		// With worldPositionStays false the new child keeps its local position, rotation and scale
		// under the parent.
		if (parent != null) g.transform.SetParent(parent.transform, false);
		// GameObject.Find does not see inactive objects, so HostShell.Locate reaches these through
		// its Engine.Find fallback.
		if (!active) g.SetActive(false);
		return g;
	}

	/// <summary>A prefab the Inspector hands to a component (a blank placeholder asset, not in the scene).</summary>
	public static GameObject Prefab(string path) { return (GameObject)Resources.Load(path); }

	/// <summary>Sets an Inspector reference (a public or [SerializeField] field).</summary>
	public static void Wire(object component, string field, object value)
	{
		// Instance, Public and NonPublic together reach the private [SerializeField] fields on the
		// component's own type. A name that matches no field makes GetField return null, and
		// SetValue then throws.
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
	}

	/// <summary>The busyo prefabs Prefabs/Player/ID as their assets are made: an Animator whose controller is named
	/// by the id, and the Heisyu of busyo_mst.</summary>
	private static void BusyoPrefabs()
	{
		// Each busyo_mst row maps to the prefab under Prefabs/Player named by its id, e.g. id 3
		// gives "Prefabs/Player/3".
		foreach (Entity_busyo_mst.Param row in ((Entity_busyo_mst)Resources.Load("Data/busyo_mst")).param) {
			GameObject busyo = Prefab("Prefabs/Player/" + row.id);
			// The controller carries only a name, the id as text, e.g. "3".
			busyo.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = row.id.ToString() };
			busyo.GetComponent<Heisyu>().heisyu = row.heisyu;
		}
	}

	private static GameObject SEController(int count)
	{
		// A plain object, not a placeholder, so it holds only the AudioSources added here. Their
		// order is the one AppSE indexes, e.g. SE_DECIDE is the fifth source.
		GameObject se = Obj("SEController", null, false);
		for (int i = 0; i < count; i++) se.AddComponent<AudioSource>();
		return se;
	}

	/// <summary>The map of provinces: header, map, alert buttons, sub menus and chat.</summary>
	public static void BuildGvGMain()
	{
		// The data store outlives scene loads through DontDestroyOnLoad, so a later gvgMain build
		// finds it and reuses it rather than making a second one.
		GameObject store = GameObject.Find("GvGDataStore");
		if (store == null) {
			store = Obj("GvGDataStore", null, false);
			store.AddComponent<GvGDataStore>();
			UnityEngine.Object.DontDestroyOnLoad(store);
		}
		SEController(10);
		// Canvas and Panel are plain objects; their children are added explicitly below.
		GameObject canvas = Obj("Canvas", null, false);
		canvas.AddComponent<Canvas>();
		GameObject panel = Obj("Panel", canvas, false);
		panel.AddComponent<Image>();
		Obj("Button", panel).AddComponent<Button>();
		GameObject kuniMap = Obj("KuniMap", panel, false);
		KuniInfo kuniInfo = new KuniInfo();
		// One map Image per province, named by id from 1 up to getCount(). A count of 3 gives
		// children "1", "2" and "3".
		for (int id = 1; id <= kuniInfo.getCount(); id++) Obj(id.ToString(), kuniMap, false).AddComponent<Image>();
		Obj("KuniIconView", panel, false);
		GameObject hyourou = Obj("Hyourou", panel);
		// The results are not kept: these lookups are made so that the placeholder Hyourou holds
		// the current-value and timer texts.
		hyourou.transform.Find("HyourouCurrentValue").GetComponent<Text>();
		hyourou.transform.Find("Timer/TimerValue").GetComponent<Text>();
		// Header starts inactive but as a placeholder, so its children can still be grown later.
		GameObject header = Obj("Header", panel, true, false);
		Obj("Year", panel);
		Obj("KassenTime", panel);
		Obj("QA", panel);
		GameObject roomView = Obj("RoomView", panel);
		// GvGUpdateChecker sits on RoomView's plain Content object.
		Obj("Content", roomView, false).AddComponent<GvGUpdateChecker>();
		GameObject left = Obj("SubButtonViewLeft", panel, true, false);
		foreach (string name in new[] { "Player", "Daimyo", "Bouryaku", "Gaikou" }) {
			// Each sub menu button gets the board prefab of the same name under
			// Prefabs/GvG/SubMenu, e.g. "Daimyo".
			GvGSubMenu sub = Obj(name, left).AddComponent<GvGSubMenu>();
			sub.BoardOriginal = Prefab("Prefabs/GvG/SubMenu/" + name);
		}
		GameObject right = Obj("SubButtonViewRight", panel);
		Obj("Notification", right).AddComponent<GvGNotificationButton>();
		Obj("Gaikou", right);
		GameObject chat = Obj("Chat", panel, true, false);
		chat.AddComponent<Button>();
		// The alert image is an inactive child of Chat.
		chat.AddComponent<GvGAlertImage>().image = Obj("Alert", chat, true, false);
		Obj("ExpPopup", panel).AddComponent<GvGPopup>();
		GameObject back = Obj("Back", panel);
		ChatController chatController = BuildChatWindow(canvas);

		// GvGController's references are public fields and are set directly; the private ones
		// elsewhere go through Wire.
		GvGController controller = Obj("GvGController", null, false).AddComponent<GvGController>();
		controller.GvGDataStoreObj = store;
		controller.Header = header;
		controller.SubButtonViewLeft = left;
		controller.SubButtonViewRight = right;
		controller.Chat = chat.GetComponent<Button>();
		controller.RoomView = roomView;
		controller.Back = back;
		controller.ChatController = chatController;
		Obj("GvGSyncDataManager", null, false).AddComponent<GvGSyncDataManager>();
		// The prefab wiring follows the scene objects, because WireMapBoards needs the header
		// built above.
		WireMapBoards(header);
		GaikouPrefabs();
		NaiseiPrefabs();
		BouryakuPrefabs();
	}

	/// <summary>Inspector values of the castle screen (内政) prefabs: references between its buttons, the castle price.</summary>
	private static void NaiseiPrefabs()
	{
		GameObject naisei = Prefab("Prefabs/GvG/Naisei/Naisei");
		// The GvGMenu prefab's Naisei button is handed the castle board it opens.
		Prefab("Prefabs/GvG/GvGMenu").transform.Find("Naisei").GetComponent<GvGMenuNaisei>().Naisei = naisei;
		// ShirNo slider is capped at 10.
		naisei.transform.Find("ShirNo").GetComponent<Slider>().maxValue = 10;
		// Lookups made only for their effect: they make the castle preview plot "shiro" and plots
		// 1 to 12 exist on the board.
		foreach (string plot in new[] { "shiro", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" }) naisei.transform.Find("Preview/" + plot);
		// Exist and ShiroUp are wired alike; only ShiroUp's confirm has newShiroFlg set.
		foreach (string panel in new[] { "Exist", "ShiroUp" }) {
			Transform p = naisei.transform.Find("Right/" + panel);
			GvGAddParametorNaisei confirm = p.Find("Confirm").GetComponent<GvGAddParametorNaisei>();
			confirm.MinusText = p.Find("Minus").GetComponent<Text>();
			confirm.PlusText = p.Find("Plus").GetComponent<Text>();
			confirm.newShiroFlg = panel == "ShiroUp";
			// Exist raises Hp, Atk and Dfc, while ShiroUp raises only Hp.
			foreach (string param in panel == "Exist" ? new[] { "Hp", "Atk", "Dfc" } : new[] { "Hp" }) {
				// For "Hp" the arrow is at "HpAdd/HpAdd", its slider is "HpSlider" and its value
				// text is "HpAdd/Value".
				GvGAddParametorNaisei arrow = p.Find(param + "Add/" + param + "Add").GetComponent<GvGAddParametorNaisei>();
				arrow.Slider = p.Find(param + "Slider").GetComponent<Slider>();
				arrow.Text = p.Find(param + "Add/Value").GetComponent<Text>();
				arrow.Confirm = confirm;
				arrow.MinusText = confirm.MinusText;
				arrow.PlusText = confirm.PlusText;
				// The confirm's field is named after the stat, e.g. "HpAdd", and is set by
				// reflection so a non-public field works.
				Wire(confirm, param + "Add", arrow);
			}
			// Reset shares the confirm's minus and plus texts so it can restore them.
			GvGAddParametorNaisei reset = p.Find("Reset").GetComponent<GvGAddParametorNaisei>();
			reset.Confirm = confirm;
			reset.MinusText = confirm.MinusText;
			reset.PlusText = confirm.PlusText;
		}
		// The New panel has only ConfirmNew and its two texts, with no arrows.
		Transform nw = naisei.transform.Find("Right/New");
		GvGAddParametorNaisei confirmNew = nw.Find("ConfirmNew").GetComponent<GvGAddParametorNaisei>();
		confirmNew.MinusText = nw.Find("Minus").GetComponent<Text>();
		confirmNew.PlusText = nw.Find("Plus").GetComponent<Text>();

		// 城スロット: 建築中の印 "Wip" は付けた時だけある (Find("Wip") で見分ける)
		GameObject slot = Prefab("Prefabs/GvG/Naisei/ShiroSlot");
		// The component lookup is made on the slot while it is still a placeholder, before growth
		// is turned off below.
		slot.GetComponent<GvGMenuNaiseiSlot>();
		foreach (string child in new[] { "Name", "Image", "Hp" }) slot.transform.Find(child);
		// Turning growth off after Name, Image and Hp exist keeps any other child, such as Wip,
		// absent until it is added.
		slot.IsPlaceholder = false;

		GameObject shiroAdd = Prefab("Prefabs/GvG/Naisei/ShiroAddConfirm");
		// Title and text are format templates whose {0} is left for the code to fill.
		shiroAdd.transform.Find("Title").GetComponent<Text>().text = "{0}";
		shiroAdd.transform.Find("Text").GetComponent<Text>().text = "{0}に新たな城を築きますか？";
		GvGAddParametorNaisei shiroNew = shiroAdd.transform.Find("ConfirmNew").GetComponent<GvGAddParametorNaisei>();
		shiroNew.shiroFlg = true;
		// The shiroFlg confirm is given a need of 100.
		shiroNew.need = 100;
	}

	/// <summary>Inspector values of the diplomacy prefabs: the menu board, and each confirm's hyourou cost and kunkou gain.</summary>
	private static void GaikouPrefabs()
	{
		// The GvGMenu prefab's Gaikou button is handed the diplomacy board.
		Prefab("Prefabs/GvG/GvGMenu").transform.Find("Gaikou").GetComponent<GvGMenuGaikou>().Gaikou = Prefab("Prefabs/GvG/Gaikou/Gaikou");
		foreach (var (name, minus, plus) in new[] { ("KousyouConfirm", 10, 1), ("DoumeiConfirm", 50, 5), ("DoumeiHakiConfirm", 50, 5) }) {
			// The confirm is the child that shares its prefab's name, e.g. KousyouConfirm inside
			// Prefabs/GvG/Gaikou/KousyouConfirm. For it minus is 10 and plus is 1.
			GvGMenuGaikou confirm = Prefab("Prefabs/GvG/Gaikou/" + name).transform.Find(name).GetComponent<GvGMenuGaikou>();
			confirm.minus = minus;
			confirm.plus = plus;
		}
	}

	/// <summary>Inspector references of the covert-action prefabs: the menu's board, the recruiting slider, the expulsion dialog's button, the history tabs' lists.</summary>
	private static void BouryakuPrefabs()
	{
		// The GvGMenu prefab's Bouryaku button is handed the covert-action board.
		Prefab("Prefabs/GvG/GvGMenu").transform.Find("Bouryaku").GetComponent<GvGMenuBouryaku>().Bouryaku = Prefab("Prefabs/GvG/Bouryaku/Bouryaku");
		GameObject confirm = Prefab("Prefabs/GvG/Bouryaku/CyouryakuConfirm");
		// GvGSlider on the recruiting dialog gets its slider, both texts and the confirm button
		// object.
		GvGSlider slider = confirm.GetComponent<GvGSlider>();
		slider.slider = confirm.transform.Find("Slider").GetComponent<Slider>();
		slider.plus = confirm.transform.Find("Plus").GetComponent<Text>();
		slider.minus = confirm.transform.Find("Minus").GetComponent<Text>();
		slider.btn = confirm.transform.Find("CyouryakuConfirm").gameObject;
		// The lookup is made on the expulsion dialog's same-named child so that its component is
		// in place.
		Prefab("Prefabs/GvG/Bouryaku/TsuihouConfirm").transform.Find("TsuihouConfirm").GetComponent<GvGMenuBouryaku>();
		GameObject board = Prefab("Prefabs/GvG/SubMenu/Bouryaku");
		// Only the Cyouryaku and Tsuihou tabs get a list content here.
		board.transform.Find("UpperView/CyouryakuTab").GetComponent<GvGMenuBouryaku>().content = board.transform.Find("Cyouryaku/ScrollView/Content").gameObject;
		board.transform.Find("UpperView/TsuihouTab").GetComponent<GvGMenuBouryaku>().content = board.transform.Find("Tsuihou/ScrollView/Content").gameObject;
		// the tabs add the map copy and the "none" text themselves when absent
		foreach (string name in new[] { "Cyouhou", "Cyouryaku", "Tsuihou" }) board.transform.Find(name).gameObject.IsPlaceholder = false;
	}

	/// <summary>Map boards: the player board's tabs and stat buttons, the troop buttons, the member card's tactic text.</summary>
	private static void WireMapBoards(GameObject header)
	{
		Transform board = Prefab("Prefabs/GvG/SubMenu/Player").transform;
		Transform skill = board.Find("Skill");
		foreach (string tab in new[] { "Skill", "Rank", "HR" }) {
			// All three tabs get the same three boards, so any tab can switch between them.
			GvGPlayerMenu menu = board.Find("UpperView/" + tab).GetComponent<GvGPlayerMenu>();
			menu.SkillBoard = skill.gameObject;
			menu.RankBoard = board.Find("Rank").gameObject;
			menu.HRBoard = board.Find("HR").gameObject;
		}
		// 強化ボタン: HP・攻撃・防御・速さは同名の子に、戦法・策はボタン自身に付く
		GvGAddParametor confirm = skill.Find("Confirm").GetComponent<GvGAddParametor>();
		// One Minus text is shared by all six stat buttons and the reset.
		Text minus = skill.Find("Minus").GetComponent<Text>();
		// Hp, Atk, Dfc and Spd put their component on "HpAdd/HpAdd" style children; Senpou and
		// Saku put it on "SenpouAdd" itself.
		foreach (string stat in new[] { "Hp", "Atk", "Dfc", "Spd", "Senpou", "Saku" }) {
			Transform holder = skill.Find(stat + "Add");
			GvGAddParametor add = (stat == "Senpou" || stat == "Saku" ? holder : holder.Find(stat + "Add")).GetComponent<GvGAddParametor>();
			add.Text = holder.Find("Value").GetComponent<Text>();
			add.Slider = skill.Find(stat + "Slider").GetComponent<Slider>();
			add.Minus = minus;
			add.Confirm = confirm;
			// The confirm's field named after the stat, e.g. "SpdAdd", points back at the button.
			Wire(confirm, stat + "Add", add);
		}
		// Reset shares the Minus text and the confirm with the stat buttons.
		GvGAddParametor reset = skill.Find("Reset").GetComponent<GvGAddParametor>();
		reset.Minus = minus;
		reset.Confirm = confirm;
		// The current-HP button on the skill board and the one in the header each get their own
		// slider.
		skill.Find("HpNow/HpNowAdd").GetComponent<GvGAddParametor>().Slider = skill.Find("HpNow").GetComponent<Slider>();
		header.transform.Find("HP/HpNowAdd").GetComponent<GvGAddParametor>().Slider = header.transform.Find("HP/HpSlider").GetComponent<Slider>();
		// The lookup is made so the player board's tactic experience text exists.
		Prefab("Prefabs/GvG/Daimyo/GvGPlayerBoard").transform.Find("SenpouExp/SenpouExpValue").GetComponent<Text>();
		// 個人・家臣のボードは Close で閉じる
		foreach (string name in new[] { "Player", "Daimyo" }) {
			GameObject sub = Prefab("Prefabs/GvG/SubMenu/" + name);
			// Close deletes the very sub menu it sits in.
			sub.transform.Find("Close").GetComponent<CloseOneBoard>().deleteObj = sub;
		}
		// 経験値の説明はタッチで閉じる
		GameObject expPopup = Prefab("Prefabs/GvG/Common/GvGExpRankPopup");
		// The popup deletes itself.
		expPopup.GetComponent<CloseOneBoard>().deleteObj = expPopup;
	}

	/// <summary>"Canvas/ChatWindow": ChatController with the chat views it is wired to; off until the chat starts.</summary>
	private static ChatController BuildChatWindow(GameObject canvas)
	{
		// The window starts inactive as a placeholder; its chat components sit on it directly.
		GameObject window = Obj("ChatWindow", canvas, true, false);
		window.AddComponent<ChatNetworkClient>();
		ChatSwitcher switcher = window.AddComponent<ChatSwitcher>();
		window.AddComponent<ChatMessageStateManager>();
		ChatController controller = window.AddComponent<ChatController>();
		GameObject content = Obj("Content", window);
		// The chat-switch buttons live in Content/ChatView/Header.
		GameObject chatHeader = Obj("Header", Obj("ChatView", content));

		// the window view is the content root itself: Close hides it, so ChangeChat's activeSelf check skips the scroll
		ChatWindowView view = content.AddComponent<ChatWindowView>();
		// view.gameObject is Content itself, so Messages is a plain child of Content.
		Wire(view, "_messageCellParentTransform", Obj("Messages", view.gameObject, false).transform);
		GameObject cell = Prefab("Prefabs/Chat/ChatCell");
		// The cell prefab gets a ChatCellView added when it has none.
		ChatCellView cellView = cell.GetComponent<ChatCellView>() ?? cell.AddComponent<ChatCellView>();
		// Child names are the field names minus the underscore, e.g. "_messageText" becomes
		// "messageText".
		foreach (string f in new[] { "_messageText", "_userNameText", "_sendTimeText" }) Wire(cellView, f, cell.transform.Find(f.Substring(1)).GetComponent<Text>());
		foreach (string f in new[] { "_kamonImage", "_daimyoImage" }) Wire(cellView, f, cell.transform.Find(f.Substring(1)).GetComponent<Image>());
		Wire(view, "_chatCellViewPrefab", cellView);
		Wire(view, "_scrollRect", view.transform.Find("ScrollRect").GetComponent<ScrollRect>());
		Wire(view, "_backButton", view.transform.Find("BackButton").GetComponent<Button>());
		Wire(view, "_backButtonText", view.transform.Find("BackButton/Text").GetComponent<Text>());

		ChatSelectView select = Obj("ChatSelectView", content, true, false).AddComponent<ChatSelectView>();
		// the guild chat button is the list's first child, which ClearCurrentCandidateView keeps
		GameObject list = Obj("List", select.gameObject, false);
		Wire(select, "_content", list.transform);
		Wire(select, "_chatSelectCellViewPrefab", SelectCell("Prefabs/Chat/ChatSelectCell"));
		Wire(select, "_chatSelectCellBouryakuViewPrefab", SelectCell("Prefabs/Chat/ChatSelectCellBouryaku"));
		Wire(select, "_chatSelectCellNegotiationPrefab", SelectCell("Prefabs/Chat/ChatSelectCellNegotiation"));
		Wire(select, "_scrollRect", select.transform.Find("ScrollRect").GetComponent<ScrollRect>());
		// GuildChat is created first under List, which makes it the first child.
		Wire(select, "_guildChatSelectButton", Obj("GuildChat", list).GetComponent<Button>());
		Wire(select, "_headerText", select.transform.Find("HeaderText").GetComponent<Text>());
		// The switcher and the controller share this one select view.
		Wire(switcher, "_chatSelectView", select);

		InputChatMessageView input = Obj("InputChatMessageView", content, true, false).AddComponent<InputChatMessageView>();
		Wire(input, "_messageInputField", input.transform.Find("InputField").GetComponent<InputField>());
		Wire(input, "_backgroundButton", input.transform.Find("Background").GetComponent<Button>());
		Wire(input, "_sendButton", input.transform.Find("Send").GetComponent<Button>());

		Wire(controller, "_chatWindowView", view);
		// Each switch button gets its own alert image as well.
		Wire(controller, "_chatChangeButtonPrivateChat", ChatButton(chatHeader, "ChangeChatButtonPrivate"));
		Wire(controller, "_chatChangeButtonBouryakuChat", ChatButton(chatHeader, "ChangeChatButtonBouryaku"));
		Wire(controller, "_chatChangeButtonNegotiationChat", ChatButton(chatHeader, "ChangeChatButtonNegotiation"));
		Wire(controller, "_daimyoIconImage", content.transform.Find("DaimyoIcon").GetComponent<Image>());
		Wire(controller, "_chatNameText", content.transform.Find("ChatName").GetComponent<Text>());
		Wire(controller, "_onlineStatusText", content.transform.Find("OnlineStatus").GetComponent<Text>());
		Wire(controller, "_inputChatMessageView", input);
		Wire(controller, "_openInputChatMessageViewButton", content.transform.Find("OpenInput").GetComponent<Button>());
		Wire(controller, "_backgroundCloseButton", window.transform.Find("BackgroundClose").GetComponent<Button>());
		// Content is the root the controller shows and hides.
		Wire(controller, "_contentRoot", content);
		return controller;
	}

	private static Button ChatButton(GameObject header, string name)
	{
		GameObject b = header.transform.Find(name).gameObject;
		// The alert image is added before the Button and starts inactive.
		b.AddComponent<GvGAlertImage>().image = Obj("Alert", b, true, false);
		// The Button is added last and returned for the controller's field.
		return b.AddComponent<Button>();
	}

	private static ChatSelectCellView SelectCell(string path)
	{
		GameObject cell = Prefab(path);
		// The select cell's component is taken from the prefab as it loads.
		ChatSelectCellView v = cell.GetComponent<ChatSelectCellView>();
		Wire(v, "_userNameText", cell.transform.Find("UserName").GetComponent<Text>());
		Wire(v, "_kamonImage", cell.transform.Find("Kamon").GetComponent<Image>());
		Wire(v, "_onlineStatusText", cell.transform.Find("OnlineStatus").GetComponent<Text>());
		// The select button is the cell's own Button, not a child.
		v.SelectButton = cell.GetComponent<Button>();
		return v;
	}

	/// <summary>The battle: GameScene and timer (PhotonViews), HP bars, saku list, buttons, camera; the data store and
	/// GvGMainTimer come over from gvgMain. Also the battle prefabs' components (the Inspector's part).</summary>
	public static void BuildGvGKassen()
	{
		// The prefab work runs first; after the first build it returns at once.
		KassenPrefabs();
		GameObject camera = Obj("Main Camera", null, false);
		// The MainCamera tag is what Camera.main looks for.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The battle has 13 sound sources, against 10 on the map scenes.
		SEController(13);
		Obj("BGMController", null, false).AddComponent<AudioSource>();
		GameObject canvas = Obj("Canvas", null, false);
		canvas.AddComponent<Canvas>();
		GameObject timer = Obj("timer", canvas, false);
		// GvGTimer starts disabled beside its PhotonView.
		timer.AddComponent<GvGTimer>().enabled = false;
		timer.AddComponent<PhotonView>();
		Obj("timerText", timer, false).AddComponent<Text>();
		foreach (string side in new[] { "player", "enemy" }) {
			GameObject bar = Obj(side + "Hp", canvas, false);
			// The bars are told apart by tag: PlayerBar and EnemyBar.
			bar.tag = side == "player" ? "PlayerBar" : "EnemyBar";
			bar.AddComponent<GvGHPCounter>();
			Obj("HpText", bar, false).AddComponent<Text>();
		}
		Obj("Content", Obj("ScrollView", canvas, false), false);
		Obj("GiveupBtn", canvas, false).AddComponent<GvGExitButton>();
		Obj("AutoBtn", canvas);
		GameObject cameraMove = Obj("CameraMove", canvas, false);
		// Right and Left each carry their own MoveCamera.
		Obj("Right", cameraMove, false).AddComponent<MoveCamera>();
		Obj("Left", cameraMove, false).AddComponent<MoveCamera>();
		GameObject scene = Obj("GameScene", null, false);
		GvGGameScene gameScene = scene.AddComponent<GvGGameScene>();
		// GvGGameScene is handed the wall and tree prefabs it places.
		gameScene.wallPrefab = Prefab("Prefabs/PreKassen/wall");
		gameScene.treePrefab = Prefab("Prefabs/PreKassen/tree");
		scene.AddComponent<GvGSceneRPC>();
		scene.AddComponent<PhotonView>();
	}

	/// <summary>The battle prefabs, once per asset cache: real components instead of growing placeholders where the code
	/// scans objects (the Photon ones are loaded typed, a separate cache entry), soldiers' tag, the result board's text.</summary>
	private static void KassenPrefabs()
	{
		// The test root is loaded typed, like the Photon prefabs.
		GameObject root = (GameObject)Resources.Load("gvgTestRoot", typeof(GameObject));
		// IsPlaceholder serves as a done flag: once the first run sets it false, later builds
		// return here.
		if (!root.IsPlaceholder) return;
		root.IsPlaceholder = false;
		// Nine components are added to the test root.
		foreach (Type t in new[] { typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(Heisyu), typeof(UnitMover),
			typeof(PlayerHP), typeof(PlayerAttack), typeof(AttackLong), typeof(SenpouController), typeof(GvGAvator) }) root.AddComponent(t);
		foreach (string side in new[] { "Player", "Enemy" }) {
			foreach (string kind in new[] { "Bullet", "Arrow" }) {
				// This makes PlayerBullet, PlayerArrow, EnemyBullet and EnemyArrow. Both kinds on
				// a side share that side's Bullet tag, e.g. "PlayerBullet".
				GameObject bullet = Prefab("Prefabs/" + side + "/" + side + kind);
				bullet.IsPlaceholder = false;
				bullet.tag = side + "Bullet";
				bullet.AddComponent<Bullet>();
				bullet.AddComponent<Rigidbody2D>();
			}
		}
		foreach (string back in new[] { "back", "backSChn" }) Prefab("Prefabs/PostKassen/" + back).transform.Find("winlose").GetComponent<TextMesh>();
		// The four heisyu prefabs share the player-child tag.
		foreach (string heisyu in new[] { "KB", "YR", "TP", "YM" }) Prefab("Prefabs/Player/" + heisyu).tag = Consts.TAG_PLAYER_CHILD;
		// saku effects: those that hit (SakuCollider) and those that make units (SakuMaker; 5 is a decoy with life)
		foreach (string dir in new[] { "sakuEvent", "sakuEventEng", "sakuEventSChn" }) {
			// Five ids in each of three folders give 15 prefabs; ids 3 and 5 make units, the rest
			// collide.
			for (int id = 1; id <= 5; id++) {
				GameObject saku = (GameObject)Resources.Load("Prefabs/Saku/" + dir + "/" + id, typeof(GameObject));
				// The detail child is looked up on id 5 before growth is turned off.
				if (id == 5) saku.transform.Find(Consts.Name.BusyoDtlPlayer);
				saku.IsPlaceholder = false;
				saku.AddComponent(id == 3 || id == 5 ? typeof(SakuMaker) : typeof(SakuCollider));
				if (id == 5) {
					// Id 5 also gets PlayerHP and a Rigidbody2D, so it has life.
					saku.AddComponent<PlayerHP>();
					saku.AddComponent<Rigidbody2D>();
				}
				saku.AddComponent<GvGSakuInstantiate>();
			}
		}
		// the units a saku makes (ambush, gun mercenary): SakuMaker.setupUnit gives them their side's HP and attack
		GameObject hukuhei = (GameObject)Resources.Load(SakuMaker.HukuheiPath, typeof(GameObject));
		hukuhei.IsPlaceholder = false;
		// The made unit gets a body, heisyu, mover and GvGHukuheiInstance.
		foreach (Type t in new[] { typeof(Rigidbody2D), typeof(Heisyu), typeof(UnitMover), typeof(GvGHukuheiInstance) }) hukuhei.AddComponent(t);
		foreach (string name in new[] { "eShiro", "eToride" }) {
			GameObject building = (GameObject)Resources.Load("Prefabs/Kassen/" + name, typeof(GameObject));
			// Only eToride's detail child is looked up, and this happens before growth is turned
			// off.
			if (name == "eToride") building.transform.Find(Consts.Name.BusyoDtlEnemy);
			building.IsPlaceholder = false;
			foreach (Type t in new[] { typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(EnemyHP), typeof(GvGShiroInstance) }) building.AddComponent(t);
			// Both buildings fire the EnemyBullet prefab, which had its Bullet component added
			// above.
			building.AddComponent<AttackLongBuilding>().bullet = Prefab("Prefabs/Enemy/EnemyBullet");
		}
	}
}
