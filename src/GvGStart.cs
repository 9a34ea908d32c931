/*
 * One component class drives the first-entry GvG UI, with OnClick branching on the GameObject's
 * name. The Busyo and Daimyo buttons open selection boards of slots. Clicking a slot shows its
 * values and stores itself as SelectedSlot on the board's select button. The select button then
 * copies the slot's values into SourceBtn, the button that opened the board, and closes the board.
 * Start checks that the entered name is not already taken and that a general and daimyo are
 * chosen, then opens a confirm board. ConfirmYes on that board inserts the player and reloads
 * gvgMain. The same public fields hold a general's stats or a daimyo's counts, depending on which
 * object the component sits on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using System;

public class GvGStart : MonoBehaviour {

	public Text playerName;
	//通信用
	public GvGDataStore GvGDataStore;
	/// <summary>
	/// Looked up in Start only when a GvGController object exists. Many branches read langId,
	/// userId or gvgSenarioId from it.
	/// </summary>
	public GvGController GvGController;

	public GameObject start;
	public int id = 1;

	public string heisyu;
	public int busyoId;
	public int hp;
	public int atk;
	public int dfc;
	public int spd;
	public int senpouId;
	public int sakuId;
	public string senpouName;
	public string sakuName;

	/// <summary>
	/// This is set on a board's select button to point back at the Busyo or Daimyo button that
	/// opened the board, so the choice can be written into that button.
	/// </summary>
	public GameObject SourceBtn;
	public GameObject BusyoStatus;
	public GameObject BusyoSelect;
	/// <summary>
	/// Slot clicks write this and the select button reads it. It stays null when the board got no
	/// slots.
	/// </summary>
	public GameObject SelectedSlot;
	public GameObject DaimyoStatus;
	public GameObject DaimyoSelect;
	public int daimyoId;
	public int kuniNum;
	public int busyoNum;
	public string userName;

	/// <summary>
	/// Set before the change work runs, so that further clicks during the delayed scene reload do
	/// nothing.
	/// </summary>
	public bool doneFlg;
	/// <summary>
	/// When true, BusyoSelect changes an existing player's general on the server instead of copying
	/// the choice into SourceBtn.
	/// </summary>
	public bool changeFlg;
	public GvGPlayer gvgPlayer;
	/// <summary>
	/// Set on the first ConfirmYes click and not reset here, so each confirm board can insert at
	/// most once.
	/// </summary>
	private bool isConfirmYesClicked = false;
	/// <summary>
	/// Marks an explicit daimyo pick, because daimyoId 0 is itself a valid choice (ronin) and
	/// cannot show on its own whether a pick was made.
	/// </summary>
	public bool selectFlg = false;

	/// <summary>
	/// The GvGDataStore object must exist in the scene, while GvGController is optional at this
	/// point.
	/// </summary>
	void Start () {
		GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
		if (GameObject.Find("GvGController") != null) {
			GvGController = GameObject.Find("GvGController").GetComponent<GvGController>();
		}
	}

	public void OnClick(){

		// Branches play sources 0, 1, 2 and 4 from SEController, so at least five AudioSources are
		// needed there.
		AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
		Message msg = new Message();

		// Opens the general board in new-entry mode, so slots show level 1 stats and this button
		// becomes the board's SourceBtn.
		if(this.name == "Busyo"){
			audioSources[0].Play();
			GameObject panel = GameObject.Find("Panel").gameObject;
			string path = "Prefabs/GvG/FirstGvGBoardBusyoSelect";
			GameObject board = Instantiate(Resources.Load(path)) as GameObject;

			board.transform.SetParent(panel.transform);
			board.transform.localScale = new Vector2(1.3f,1.3f);
			board.transform.localPosition = new Vector2(0f,0f);

			createBusyoScrollView(board, false, GvGController, null);

		}else if(this.name == "BusyoSlot"){
			audioSources[2].Play();
			// Fills the board's shared status panel from this slot's own fields, which
			// createBusyoScrollView set.
			BusyoStatus.transform.Find("Hp").GetComponent<Text>().text = this.hp.ToString();
			BusyoStatus.transform.Find("Atk").GetComponent<Text>().text = this.atk.ToString();
			BusyoStatus.transform.Find("Dfc").GetComponent<Text>().text = this.dfc.ToString();
			BusyoStatus.transform.Find("Spd").GetComponent<Text>().text = this.spd.ToString();
			BusyoStatus.transform.Find("Heisyu").GetComponent<Text>().text = this.heisyu;
			BusyoStatus.transform.Find("Senpou").GetComponent<Text>().text = this.senpouName.ToString();
			BusyoStatus.transform.Find("Saku").GetComponent<Text>().text = this.sakuName;

			// Stores the choice on the board's select button, which applies it when clicked.
			BusyoSelect.GetComponent<GvGStart>().SelectedSlot = this.gameObject;

		}else if(this.name == "BusyoSelect"){
			audioSources[2].Play();
			// 選べる武将がいない時はボードを閉じるだけ
			if(SelectedSlot == null){
				Destroy(this.transform.parent.gameObject);
				return;
			}
			GvGStart slotScript = SelectedSlot.GetComponent<GvGStart>();

			// Only the id and the four stats are copied back. Start and ConfirmYes read nothing
			// else from the Busyo button.
			if(changeFlg == false){
				GvGStart sourceScript = SourceBtn.GetComponent<GvGStart>();
				sourceScript.busyoId = slotScript.busyoId;
				sourceScript.hp = slotScript.hp;
				sourceScript.atk = slotScript.atk;
				sourceScript.dfc = slotScript.dfc;
				sourceScript.spd = slotScript.spd;

				Image buttonImage = SourceBtn.transform.Find("Image").GetComponent<Image>();
				buttonImage.color = new Color(1f,1f,1f);
				buttonImage.sprite = SelectedSlot.transform.Find("Image").GetComponent<Image>().sprite;

				Destroy(this.transform.parent.gameObject);

			}else{
				// The change path takes 500 BusyoDama, updates the player's general on the server,
				// posts a chat notice with the player and general names, and reloads gvgMain one
				// second later.
				if(doneFlg == false){
					doneFlg = true;
					int currentBusyoDama = BusyoDama.get();
					currentBusyoDama -= 500;
					BusyoDama.set(currentBusyoDama, true);

					GvGDataStore.updateGvGBusyoId(gvgPlayer.ObjectId, slotScript.busyoId);

					BusyoInfoGet BusyoInfoGet = new BusyoInfoGet();
					ChatController.SendNotifyMessage(string.Format(Message.GetMessage(424), gvgPlayer.UserName, BusyoInfoGet.getName(slotScript.busyoId, AppUtil.getLangId())), -1); // 武将変更通知


					// The delay runs on the store instance. The callback destroys the GvGDataStore
					// object found by name before loading gvgMain.
					GvGDataStore.getInstance().StartDelayMethod(1f, delegate() {
						Destroy(GameObject.Find("GvGDataStore").gameObject);
						SceneManager.LoadScene("gvgMain");
					});
				}
			}

		}else if(this.name == "Daimyo"){
			audioSources[0].Play();
			GameObject panel = GameObject.Find("Panel").gameObject;
			string path = "Prefabs/GvG/FirstGvGBoardDaimyoSelect";
			GameObject board = Instantiate(Resources.Load(path)) as GameObject;

			board.transform.SetParent(panel.transform);
			board.transform.localScale = new Vector2(1.3f,1.3f);
			board.transform.localPosition = new Vector2(0f,0f);

			List<GvGKuni> kuniList = GvGDataStore.GvGKuniList;
			Dictionary<int, int> busyoIdNum = GvGDataStore.dic;

			//国内のデータから大名ID、領地数を取得
			Dictionary<int, int> daimyoMap = new Dictionary<int, int>();
			// busyoIdNum refers to the store's own dictionary, so this removal and the edits below
			// change GvGDataStore.dic itself.
			busyoIdNum.Remove(0);
			// Counts territories per daimyo. For example, kuni daimyo ids [3, 3, 5] give {3: 2, 5:
			// 1}.
			foreach (GvGKuni kuni in kuniList) {

				int key = kuni.gvgDaimyoId;

				if (daimyoMap.ContainsKey(key) == true) {
					daimyoMap [key]++;
				} else {
					daimyoMap.Add (key, 1);
				}
			}

			//busyoIdNumにのみ存在する大名IDを0で設定
			List<int> kuniKeyList = new List<int>(daimyoMap.Keys);
			// Daimyos that own territory but have no players get a member count of 0.
			foreach (int id in kuniKeyList) {
				if (busyoIdNum.ContainsKey (id) == false) {
					busyoIdNum.Add (id, 0);
				}
			}

			//daimyoMapにのみ存在するデータを削除
			List<int> busyoKeyList = new List<int>(busyoIdNum.Keys);
			// Daimyos without territory are dropped, so afterward busyoIdNum has exactly the keys
			// of daimyoMap. For example, {3: 4, 9: 1} with daimyoMap {3: 2, 5: 1} becomes {3: 4,
			// 5: 0}.
			foreach (int id in busyoKeyList) {
				if (daimyoMap.ContainsKey (id) == false) {
					busyoIdNum.Remove (id);
				}
			}

			//武将数の昇順でソート
			Dictionary<int, int> sortedBusyoIdNumMap = busyoIdNum.OrderBy (entry => entry.Value).Take(5)
				.ToDictionary (pair => pair.Key, pair => pair.Value);


			// The map built above keeps at most the five daimyos with the fewest members, and
			// OrderBy keeps ties in their prior order. This loop only logs them.
			foreach (int sortedDaimyoId in sortedBusyoIdNumMap.Keys) {
				Debug.Log (sortedDaimyoId + ">>>" + sortedBusyoIdNumMap [sortedDaimyoId]);
			}


			GameObject content = board.transform.Find("ScrollView").transform.Find("Content").gameObject;

			string path2 = "Prefabs/GvG/Slot";
			Daimyo daimyo = new Daimyo();

			GameObject daimyoStatus = board.transform.Find("DaimyoStatus").gameObject;
			GameObject daimyoSelect = board.transform.Find("DaimyoSelect").gameObject;

			// Lets DaimyoSelect write the chosen daimyo back into this Daimyo button.
			daimyoSelect.GetComponent<GvGStart>().SourceBtn = this.gameObject;

			bool daimyoFlg = false;
			GameObject daimyoSlot = null;
			//データ取得
			foreach (int id in sortedBusyoIdNumMap.Keys) {

				GameObject slot = Instantiate(Resources.Load(path2)) as GameObject;

				slot.transform.SetParent(content.transform);
				slot.transform.localScale = new Vector3(1f, 1f, 1f);
				slot.transform.localPosition = new Vector3(330f, -75f, 0f);


				string path3;
				// Id 0 is shown as ronin with a common sprite and message 307. Any other id uses
				// its kamon sprite and its scenario daimyo name.
				if (id == 0) {
					path3 = "Prefabs/GvG/Common/Ronin";
					slot.transform.Find("Text").GetComponent<Text> ().text = Message.GetMessage (307);

				} else {
					path3 = "Prefabs/Kamon/MyDaimyoKamon/" + id;
					slot.transform.Find("Text").GetComponent<Text> ().text = daimyo.getName (id, GvGController.langId, GvGController.gvgSenarioId);
				}

				slot.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(path3, typeof(Sprite)) as Sprite;
				slot.transform.Find("Image").transform.localScale = new Vector3 (3.0f, 3.0f, 0.0f);
				slot.name = "DaimyoSlot";
				// Daimyo slots show no rank, so the Rank child of the shared slot prefab is
				// removed.
				Destroy (slot.transform.Find ("Rank").gameObject);

				GvGStart gvgStart = slot.GetComponent<GvGStart>();
				gvgStart.daimyoId = id;
				// Every key here was filtered to match daimyoMap, so both lookups find the id.
				gvgStart.kuniNum = daimyoMap[id];
				if (busyoIdNum.ContainsKey (id) == true) {
					gvgStart.busyoNum = busyoIdNum [id];
				}else {
					gvgStart.busyoNum = 0;
				}

				gvgStart.DaimyoStatus = daimyoStatus;
				gvgStart.DaimyoSelect = daimyoSelect;

				// The first slot created becomes the default selection.
				if (daimyoFlg == false) {
					daimyoFlg = true;
					daimyoSlot = slot;
				}

			}

			// Scrolls the list back to its left end.
			board.transform.Find("ScrollView").transform.Find ("Content").transform.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
			daimyoSelect.GetComponent<GvGStart>().SelectedSlot = daimyoSlot;

			// Clicking the first slot through code fills the status panel and SelectedSlot, just
			// as a user click would.
			daimyoSlot.GetComponent<GvGStart>().OnClick();
			EventSystem.current.SetSelectedGameObject(daimyoSlot);


		}else if(this.name == "DaimyoSlot"){
			audioSources[2].Play();
			// Shows the territory and member counts stored when the slot was built.
			DaimyoStatus.transform.Find("Kuni").GetComponent<Text>().text = this.kuniNum.ToString();
			DaimyoStatus.transform.Find("Member").GetComponent<Text>().text = this.busyoNum.ToString();

			DaimyoSelect.GetComponent<GvGStart>().SelectedSlot = this.gameObject;

		}else if(this.name == "DaimyoSelect"){
			audioSources[2].Play();
			GvGStart slotGvGStart = SelectedSlot.GetComponent<GvGStart>();
			GvGStart sourceGvGStart = SourceBtn.GetComponent<GvGStart>();

			// selectFlg is set along with the id, so a ronin pick of 0 still passes the Start
			// check.
			sourceGvGStart.daimyoId = slotGvGStart.daimyoId;
			sourceGvGStart.selectFlg = true;

			Image buttonImage = SourceBtn.transform.Find("Image").GetComponent<Image>();
			buttonImage.color = new Color(1f,1f,1f);
			buttonImage.sprite = SelectedSlot.transform.Find("Image").GetComponent<Image>().sprite;

			Destroy(this.transform.parent.gameObject);


		}else if(this.name == "Start"){
			// Start validates in order: a non-empty name, the name unused on the server, a general
			// chosen, and a daimyo chosen. It opens the confirm board only if all pass.
			audioSources[0].Play();

			Text nameTxt = this.transform.parent.Find("InputField").transform.Find("Text").GetComponent<Text>();

			// An empty name shows message 289 and makes no server call.
			if(nameTxt.text == null || nameTxt.text == string.Empty){
				msg.makeMessage(msg.getMessage(289, GvGController.langId));
			} else {
				var waitPanel = WaitPanel.Show();
				// The result arrives in the callback. Each path closes the wait panel, and a
				// lookup error only logs.
				GvGDataStore.getGvGPlayerListAsyncFromUserName(nameTxt.text, delegate(NCMBException e, List<GvGPlayer> listPlayer) {
					if (e != null) {
						Debug.Log("get playerinfo error");
						waitPanel.Close();
					} else {

						Debug.Log(nameTxt.text + ">>>" + listPlayer.Count);



						// Any existing player with this user name blocks entry and shows message
						// 478.
						if(listPlayer.Count > 0){
							waitPanel.Close();
							audioSources[4].Play();
							msg.makeMessage(msg.getMessage(478));
						} else {
							waitPanel.Close();
							GameObject busyoObj = this.transform.parent.Find("Busyo").gameObject;
							GvGStart busyoGvGStart = busyoObj.GetComponent<GvGStart>();

							// busyoId stays 0 until BusyoSelect copies a general in, so 0 means
							// none was chosen, and message 287 is shown.
							if(busyoGvGStart.busyoId == 0){
								msg.makeMessage(msg.getMessage(287, GvGController.langId));
							}else{

								GameObject daimyoObj = this.transform.parent.Find("Daimyo").gameObject;
								GvGStart daimyoGvGStart = daimyoObj.GetComponent<GvGStart>();

								// Message 288 is shown when no daimyo was picked.
								if(daimyoGvGStart.daimyoId == 0 && daimyoGvGStart.selectFlg == false){
									msg.makeMessage(msg.getMessage(288, GvGController.langId));
								} else {
									GameObject panel = GameObject.Find("Panel").gameObject;
									string path = "Prefabs/GvG/FirstGvGBoardConfirm";
									GameObject board = Instantiate(Resources.Load(path)) as GameObject;

									board.transform.SetParent(panel.transform);
									board.transform.localScale = new Vector2(1f,1f);
									board.transform.localPosition = new Vector2(0f,0f);

									//顔
									string busyoPath = "Prefabs/Player/Sprite/unit" + busyoGvGStart.busyoId;
									board.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(busyoPath, typeof(Sprite)) as Sprite;

									// The confirm board is a new prefab instance, so its Yes
									// button is given the Busyo and Daimyo buttons and the name to
									// read on insert.
									GvGStart confirmGvGStart = board.transform.Find("ConfirmYes").GetComponent<GvGStart>();
									confirmGvGStart.DaimyoSelect = daimyoObj;
									confirmGvGStart.BusyoSelect = busyoObj;
									confirmGvGStart.userName = nameTxt.text;

								}
							}
						}
					}
				});
			}


		}else if(this.name == "ConfirmYes"){

			// 二重にclickした場合
			if (this.isConfirmYesClicked == true) {
				Debug.LogError("double clicked!!");
				return;
			}
			// The flag is set before any work, so a second click is rejected even while the insert
			// is still pending.
			this.isConfirmYesClicked = true;
			audioSources[0].Play();

			//新規エントリー
			PreviewLabs.PlayerPrefs.SetInt (GvGConsts.Key.newEntryUserGvG, (int)GvGConsts.NewEntryStatus.done);
			// The new-entry status is stored and flushed before the server insert, so it is saved
			// whatever the insert's outcome.
			PreviewLabs.PlayerPrefs.Flush();

			GvGStart busyoGvGStart = BusyoSelect.GetComponent<GvGStart>();
			GvGStart daimyoGvGStart = DaimyoSelect.GetComponent<GvGStart>();

			// The inserted stats come from the Busyo button, which holds the level 1 values with
			// HP already multiplied by 10.
			GvGDataStore.InsertGvGPlayer(GvGController.userId, userName, busyoGvGStart.busyoId, daimyoGvGStart.daimyoId,
				busyoGvGStart.hp, busyoGvGStart.atk, busyoGvGStart.dfc, busyoGvGStart.spd,
				new NCMB.NCMBCallback((NCMBException e) => {

					// On success the reload follows at once. On error message 451 is shown and the
					// reload waits 4 seconds. gvgMain reloads in both cases.
					float time = 0;
					if (e != null)
					{
						time = 4;
						// エラー時
						Message.MakeMessage (451);
					}

					GvGDataStore.getInstance().StartDelayMethod(time, delegate() {
						Destroy(GameObject.Find("GvGDataStore").gameObject);
						SceneManager.LoadScene("gvgMain");
					});

				})
			);

		}else if(this.name == "ConfirmNo"){
			// Closes only the confirm board. The chosen general and daimyo stay on their buttons.
			audioSources[1].Play();
			Destroy(this.transform.parent.gameObject);
			// Resets the Canvas sortingOrder to 0 after the confirm board closes.
			GameObject.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;
		}
	}

	/// <summary>
	/// Builds one slot per owned general and marks the first as selected. In change mode
	/// (busyoChangeFlg true) every slot shows the given player's stored stats instead of level 1
	/// stats.
	/// </summary>
	public void createBusyoScrollView(GameObject board, bool busyoChangeFlg, GvGController GvGController, GvGPlayer gvgPlayer){
		GameObject content = board.transform.Find("ScrollView").transform.Find("Content").gameObject;

		string path2 = "Prefabs/GvG/Slot";
		List<string> list = new List<string>();
		// Owned general ids are read as a comma-separated string and parsed with int.Parse below.
		string myBusyoList = PreviewLabs.PlayerPrefs.GetString("myBusyo");
		list = new List<string>(myBusyoList.Split(','));

		BusyoInfoGet busyoInfoGet = new BusyoInfoGet ();
		Daimyo daimyo = new Daimyo ();
		StatusGet status = new StatusGet ();
		Senpou senpou = new Senpou ();
		Saku saku = new Saku ();
		Message msg = new Message ();

		GameObject busyoStatus = board.transform.Find("BusyoStatus").gameObject;
		GameObject busyoSelect = board.transform.Find("BusyoSelect").gameObject;

		// Only new-entry mode makes this button the board's SourceBtn.
		if(busyoChangeFlg == false){
			busyoSelect.GetComponent<GvGStart>().SourceBtn = this.gameObject;
		}

		List<string> sortSList = new List<string>();
		List<string> sortAList = new List<string>();
		List<string> sortBList = new List<string>();
		List<string> sortCList = new List<string>();
		BusyoInfoGet busyo = new BusyoInfoGet ();
		// Groups the ids by rank S, A and B, with every other rank last. Owned order is kept
		// within each group; for example, ranks [B, S, C, A] become S, A, B, C.
		foreach (string str in list) {
			string rank = busyo.getRank (int.Parse(str));
			if (rank == "S") {
				sortSList.Add (str);
			} else if (rank == "A") {
				sortAList.Add (str);
			} else if (rank == "B") {
				sortBList.Add (str);
			} else {
				sortCList.Add (str);
			}
		}
		// The list is rebuilt in rank order, so slots are created S first.
		list = new List<string> ();
		list.AddRange (sortSList);
		list.AddRange (sortAList);
		list.AddRange (sortBList);
		list.AddRange (sortCList);


		bool busyoFlg = false;
		GameObject busyoSlot = null;

		foreach (string busyoStr in list) {

			int busyoId = int.Parse (busyoStr);

			// The current daimyo id for the scenario is tried first, and the historical one only
			// when that is 0.
			int daimyoId = busyoInfoGet.getDaimyoId (busyoId, GvGController.gvgSenarioId);
			if (daimyoId == 0) {
				daimyoId = busyoInfoGet.getDaimyoHst (busyoId, GvGController.gvgSenarioId);
			}

			// Generals with no daimyo in either lookup, and generals who lead their own daimyo,
			// get no slot.
			if (daimyoId != 0) {
				int defBusyoId = daimyo.getDaimyoBusyoId(daimyoId, GvGController.gvgSenarioId);
				//党首武将は表示しない
				if (busyoId != defBusyoId) {
					string name = busyoInfoGet.getName (busyoId, GvGController.langId);
					string rank = busyoInfoGet.getRank (busyoId);
					string heisyuTmp = status.getHeisyu (busyoId);
					// heisyu is this component's field, so an unmatched code leaves whatever value
					// the previous general set.
					if (heisyuTmp == "YR") {
						heisyu = msg.getMessage (56, GvGController.langId);
					}
					if (heisyuTmp == "KB") {
						heisyu = msg.getMessage (55, GvGController.langId);
					}
					if (heisyuTmp == "YM") {
						heisyu = msg.getMessage (58, GvGController.langId);
					}
					if (heisyuTmp == "TP") {
						heisyu = msg.getMessage (57, GvGController.langId);
					}
					int hp = 0;
					int atk = 0;
					int dfc = 0;
					int spd = 0;

					// Level 1 HP is scaled by 10; for example, a getHp of 120 is stored as 1200.
					if (busyoChangeFlg == false) {
						hp = status.getHp (busyoId, 1);
						hp = hp * 10;
						atk = status.getAtk (busyoId, 1);
						dfc = status.getDfc (busyoId, 1);
						spd = status.getSpd (busyoId, 1);
					} else {
						// In change mode every slot gets the same stats, those of the player.
						hp = gvgPlayer.HP;
						atk = gvgPlayer.ATK;
						dfc = gvgPlayer.DFC;
						spd = gvgPlayer.SPD;
					}

					int senpouId = busyoInfoGet.getSenpouId (busyoId);
					string senpouName = senpou.getName (senpouId, GvGController.langId);
					int sakuId = busyoInfoGet.getSakuId (busyoId);
					string sakuName = saku.getSakuName (sakuId, GvGController.langId);

					GameObject slot = Instantiate (Resources.Load (path2)) as GameObject;
					slot.transform.SetParent (content.transform);
					slot.transform.localScale = new Vector3 (1f, 1f, 1f);
					slot.transform.localPosition = new Vector3 (330f, -75f, 0f);
					slot.name = "BusyoSlot";

					string busyoPath = "Prefabs/Player/Sprite/unit" + busyoId.ToString ();
					slot.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(busyoPath, typeof(Sprite)) as Sprite;
					slot.transform.Find("Text").GetComponent<Text>().text = name;
					slot.transform.Find("Rank").GetComponent<Text>().text = rank;

					GvGStart gvgStart = slot.GetComponent<GvGStart>();
					gvgStart.busyoId = busyoId;
					gvgStart.hp = hp;
					gvgStart.atk = atk;
					gvgStart.dfc = dfc;
					gvgStart.spd = spd;
					gvgStart.senpouId = senpouId;
					gvgStart.sakuId = sakuId;
					gvgStart.senpouName = senpouName;
					gvgStart.sakuName = sakuName;
					gvgStart.heisyu = heisyu;
					gvgStart.BusyoStatus = busyoStatus;
					gvgStart.BusyoSelect = busyoSelect;

					// The first slot that passes the filters becomes the default selection.
					if (busyoFlg == false) {
						busyoFlg = true;
						busyoSlot = slot;
					}
				}
			}
		}

		// Scrolls the list back to its left end.
		ScrollRect scrollRect = content.transform.parent.GetComponent<ScrollRect>();
		scrollRect.horizontalNormalizedPosition = 0f;

		// This is stored even when null, and BusyoSelect then just closes the board.
		busyoSelect.GetComponent<GvGStart>().SelectedSlot = busyoSlot;

		// Every general may be filtered out, leaving busyoSlot null: the list then stays empty.
		if (busyoSlot != null) {
			// Clicking the first slot through code fills the status panel and SelectedSlot, just
			// as a user click would.
			busyoSlot.GetComponent<GvGStart>().OnClick();
			EventSystem.current.SetSelectedGameObject(busyoSlot);
		}
	}
}
