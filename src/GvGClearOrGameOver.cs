/*
 * Shows the GvG victory board once the current GvG info and the player's own GvG record have both
 * been fetched. Start runs only on the object named GameController; its coroutine fires both
 * requests, waits on two completion flags, and on any error shows a message and returns to
 * mainStage after four seconds. showClearBoard builds the background, popup and hidden particle
 * under Panel, hands them to the button's StaffRoll, and fills in clan, date, next scenario, year,
 * season and crest. The reward list is then filled asynchronously: the button stays hidden while
 * the player's rank and then the reward list load, and finishLoading shows it again on success or
 * failure.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PreviewLabs;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 勝利・敗北画面のコントローラー
/// </summary>
public class GvGClearOrGameOver : MonoBehaviour {
	public GameObject SenarioSelct;
	public int senarioId;

	private static Action doOnUnhappyEasterEgg;

	// GvGDataStoreオブジェクト
	private GvGDataStore gvgDataStore;
	// GvGInfo
	private GvGInfo gvgInfo;

	// インスタンスの生成時
	void Start(){

		// GameController以外では初期化しない
		if (this.gameObject.name != "GameController") {
			// Only the GameController instance loads data; other objects with this component, such
			// as the exit button that only uses OnClick, stop here and leave gvgDataStore unset.
			return;
		}

		this.gvgDataStore = GvGDataStore.getInstance();

		// Both fetches report through callbacks, so a coroutine is used to wait for them before
		// drawing the board.
		StartCoroutine(InitializeSync());
	}

	private IEnumerator InitializeSync() {
		bool isEndGetGvGInfo = false;
		bool isEndGetMyGvGPlayer = false;
		// Either callback may store its error here; if both fail the later one wins, but only null
		// versus non-null is checked below.
		NCMB.NCMBException ncmbException = null;
		WaitPanel waitPanel = WaitPanel.Show();

		// GvG情報を取得
		GvGDataStore.getGvGInfo((NCMB.NCMBException e, GvGInfo gvgInfoData) => {
			if (e != null) {
				ncmbException = e;
			} else {
				// Stored in the field so the success path can pass it to showClearBoard.
				gvgInfo = gvgInfoData;
			}
			// The flag is set on both branches so the wait below ends whether or not the request
			// failed.
			isEndGetGvGInfo = true;
		});

		// 対象者のGvG情報を取得
		gvgDataStore.getMyGvGPlayer(PreviewLabs.PlayerPrefs.GetString("userId"), (NCMB.NCMBException e) => {
			if (e != null) {
				ncmbException = e;
			}
			isEndGetMyGvGPlayer = true;
		});

		// trueになったタイミングで次処理を進める
		yield return new WaitUntil(()=> isEndGetGvGInfo);
		yield return new WaitUntil(()=> isEndGetMyGvGPlayer);

		// 異常時は終了
		if (ncmbException != null) {
			// メッセージを出し、一定時間後にメインメニューへ戻る
			Message.MakeMessage(335);
			// Returns to mainStage four seconds after the error message.
			doExitScene(4);
			yield break;
		}

		waitPanel.Close();
		// Passing the fetched info stops showClearBoard from falling back to the maintenance
		// checker's cached info.
		showClearBoard (gvgInfo);
	}

	// 指定秒数後にメインメニューに戻る
	private void doExitScene(float intervalSec) {
		// The delay is scheduled through the shared data store rather than through this component.
		gvgDataStore.StartDelayMethod(intervalSec, () => {
			SceneManager.LoadScene("mainStage");
		});
	}

	public void OnClick () {
		if (this.gameObject.name == "ExitButton") {
			// In gvgMain the board is an overlay, so closing destroys the button's grandparent
			// board and the touch-blocking background clone; in any other scene the player is sent
			// to mainStage.
			if (SceneManagerHelper.ActiveSceneName == "gvgMain") {
				// 画面をCloseする
				Destroy(this.gameObject.transform.parent.parent.gameObject);
				Destroy (GameObject.Find("TouchEventBack(Clone)").gameObject);
			} else {
				// メインメニューに戻る
				SceneManager.LoadScene("mainStage");
			}
		}
	}

	/// <summary>
	/// 勝利画面の表示
	/// </summary>
	public static void showClearBoard(GvGInfo gvgInfo = null){
		GameObject panel = GameObject.Find("Panel").gameObject;

		// A caller with no fetched info gets the info cached by the maintenance checker.
		if (gvgInfo == null) {
			// 勝利大名IDはGvG情報から取得する
			gvgInfo = GvGMaintenanceChecker.getInstance().CurrentGvGInfo;
		}
		int clearDaimyoId = gvgInfo.ClearDaimyoId;

		//  メインの背景
		string prefabFilePath = "Prefabs/clearOrGameOver/Back";
		GameObject back = Instantiate(Resources.Load(prefabFilePath)) as GameObject;
		back.transform.SetParent(panel.transform);
		back.transform.localScale = new Vector2 (1.0f, 1.0f);
		back.name = "Back";

		string popPrefabFilePath = "Prefabs/GvG/Clear/KakejikuPop";
		GameObject pop = Instantiate(Resources.Load(popPrefabFilePath)) as GameObject;
		pop.transform.SetParent(panel.transform);
		pop.transform.localScale = new Vector2 (1.0f, 1.0f);

		// パーティクル
		string particlePrefabFilePath = "Prefabs/clearOrGameOver/particle";
		GameObject particle = Instantiate(Resources.Load(particlePrefabFilePath)) as GameObject;
		particle.transform.SetParent(panel.transform);
		particle.transform.localPosition = new Vector2 (0.0f, 300.0f);
		particle.SetActive(false);

		// ボタン
		GameObject btn = pop.transform.Find("Button").gameObject;
		btn.GetComponent<StaffRoll> ().backObj = back;
		btn.GetComponent<StaffRoll> ().popObj = pop;
		btn.GetComponent<StaffRoll> ().particleObj = particle;
		btn.GetComponent<StaffRoll> ().panel = panel;

		// 翌日の日付
		DateTime startFixDate = DateTime.Now;
		// Midnight today plus one day; at 15:20 on 03/14 this gives 03/15 00:00, shown as "03/15".
		DateTime startNextWeekDate = new DateTime(startFixDate.Year, startFixDate.Month, startFixDate.Day, 0, 0, 0);
		startNextWeekDate = startNextWeekDate.AddDays(1);

		int nextScenarioId = Scenario.getNextScenarioId (gvgInfo.ClearSeasonId);
		string nextScenarioName = Scenario.getName (nextScenarioId);

		// 説明文
		string exp = string.Format(Message.GetMessage(431),
									Daimyo.getClanName(clearDaimyoId),  // 大名の家名
									startNextWeekDate.ToString("MM/dd"),
									Scenario.getName(Scenario.getNextScenarioId(gvgInfo.ScenarioId))  // 次のシナリオ名
		);
		pop.transform.Find ("ExpValue").GetComponent<Text> ().text = exp;

		// 年と季節
		GameObject year = pop.transform.Find ("YearValue").gameObject;
		year.GetComponent<Text> ().text = gvgInfo.ClearYear.ToString();
		// The season label's message ID is offset by the season ID, e.g. ClearSeasonId 2 reads
		// message 309.
		year.transform.Find ("SeasonValue").GetComponent<Text> ().text = Message.GetMessage (307 + gvgInfo.ClearSeasonId);

		//  紋章画像
		string kamonPrefabFilePath = "Prefabs/Kamon/" + clearDaimyoId.ToString();
		// The crest sprite is looked up by daimyo ID, e.g. ID 5 loads "Prefabs/Kamon/5".
		pop.transform.Find ("Kamon").GetComponent<Image> ().sprite = Resources.Load (kamonPrefabFilePath, typeof(Sprite)) as Sprite;

		//ボタンの文言の設定。
		pop.transform.Find ("Button/Text").GetComponent<Text> ().text = Message.GetMessage (432);

		//コンテンツに登録されてるスロットを削除する
		GameObject content = pop.transform.Find ("ScrollView/Viewport/Content").gameObject;
		// Destroy takes effect at the end of the frame, so removing the placeholder slots while
		// iterating the children is allowed.
		foreach (Transform t in content.transform) {
			Destroy (t.gameObject);
		}

		getTopPlayerList (content, btn);
	}

	/// <summary>
	/// 自プレイヤーの勲功累計から順位を取得し、報酬リストを作る
	/// </summary>
	private static void getTopPlayerList(GameObject content, GameObject button) {
		// Hidden so the button cannot be used until the reward list is finished; finishLoading
		// turns it back on.
		button.SetActive (false);

		// 自プレイヤーの勲功累計に合致する順位を取得する
		GvGDataStore.getMyRank (GvGDataStore.getInstance ().MyGvGPlayer.KunkouAcm, (NCMB.NCMBException e, int myRank) => {
			if (e != null) {
				Message.MakeMessage (335);
				// Even when the rank lookup fails, the button is restored and the loading image is
				// removed.
				finishLoading (content, button);
			} else {
				Debug.Log ("Player Rank:" + myRank);
				makeRankingList (content, button, myRank);
			}
		});
	}

	private static void makeRankingList(GameObject content, GameObject button, int playerRank) {
		GvGRank gvg = new GvGRank();
		Daimyo dm = new Daimyo ();

		int rank = 1;

		int langId = PreviewLabs.PlayerPrefs.GetInt ("langId");

		// GvGReward Listの作成
		GvGDataStore.getRewardListAsync ((NCMB.NCMBException e, List<GvGReward> gvgRewardList) => {
			if (e != null) {
				// 報酬リスト取得失敗時、メッセージを出して終了
				Message.MakeMessage (335);
			} else {
				// 報酬Popup用のアイテムスロット
				List<string> jpgs = new List<string> ();	// 文字種格納用リスト
				string slotPrefabFilePath = "Prefabs/GvG/Reward/RewardSlot";

				// Rewardリストを回してスロットを作る。
				foreach (GvGReward gvgReward in gvgRewardList) {
					// 自分の順位が含まれないGvGRewardレコードはスルー
					if (gvgReward.RankFrom > playerRank || playerRank > gvgReward.RankTo) {
						continue;
					}

					// アイテムスロットの作成
					GvGPopup.addItemSlot(gvgReward, content.transform);
				}
			}

			// ボタンを表示して、読み込み画面削除
			finishLoading (content, button);
		});
	}

	private static void finishLoading(GameObject content, GameObject button) {
		// ボタンを表示して、読み込み画面削除
		button.SetActive (true);
		// 「ImageLoading」オブジェクトを削除
		Transform trans = content.transform.parent.parent.Find("ImageLoading");
		if(trans != null){
			Destroy(trans.gameObject);
		}
	}

}
