/*
 * Runs a networked battle's countdown and phase cycle, then its result screen. Only the master
 * client counts down the total battle time and the current phase time in Update. It advances
 * phases through switchPhase and initPhase and sends both timers to the other clients through the
 * notifyTimerInfo RPC, and those clients overwrite their own values with them. Each phase change
 * freezes or frees units, shows or hides battle UI, and can start the next wave. A side's HP
 * counter reaching zero, or the battle time running out, leads to doVictory or doGameOver. These
 * build the result screen, save HP, wait for the database in a coroutine, and then either leave
 * the scene or wait in WAIT_NEXT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

// GvGタイマー
public class GvGTimer : MonoBehaviour {
	/// <summary>
	/// remainUpdateRemoteTimerSec counts down to the next timer broadcast and is refilled from
	/// updateRemoteTimerSec.
	/// </summary>
	private float remainUpdateRemoteTimerSec, remainCheckWinLoseTime;
	//開戦時間
	public float remainKassenSec, remainPhaseSec;
	//言語ID
	public int langId;
	// フェーズの各時間
	public float maxStrategyPhaseSec = 5, maxBattlePhaseSec = 15, maxWaitStart = 3, maxKassenSec=3600, maxResultPhase = 20;
	//他クライアントに経過時間を送信する間隔
	public float updateRemoteTimerSec = 0.2f;
	//勝敗確認時間
	public float checkWinLoseTime = 1;
	/// <summary>
	/// Once true, Update and updateTime return immediately. Nothing in this class sets it back to
	/// false.
	/// </summary>
	private bool isTimeUp;
	// フェーズ管理
	private PHASE phase;
	/// <summary>
	/// Indexes 3, 4, 5 and 7 are played, so SEController needs at least eight AudioSource
	/// components.
	/// </summary>
	public AudioSource[] audioSources;
	//経過時間UI
	public Text timerText;
	public Text phaseText;
	PhotonView photonView;
	// 次回開戦までのカウントダウン
	GameObject scrollView, giveupBtn, autoBtn, cameraMove, messageNextKassen;
	string formatMessageNextKassen;

	/// <summary>
	/// Holds one entry per PHASE value and is indexed by (int)phase, so it must keep seven entries
	/// in enum order.
	/// </summary>
	UnityEngine.Color[] listColor = new UnityEngine.Color[] { 
		UnityEngine.Color.gray, 
		UnityEngine.Color.blue, 
		UnityEngine.Color.yellow, 
		new UnityEngine.Color (1f, 0.5f, 0.5f),
		UnityEngine.Color.gray,
		UnityEngine.Color.yellow,
		UnityEngine.Color.gray
	};
	/// <summary>
	/// These four ratios are read from PlayerPrefs in Start and default to 0 when no value is
	/// stored.
	/// </summary>
	public float mntMinusRatio ;
	public float seaMinusRatio ;
	public float rainMinusRatio ;
	public float snowMinusRatio ;
	GvGHPCounter gvgHPCounterPlayer, gvgHPCounterEnemy;
	/// <summary>
	/// Set only on the master, inside NotifyWinOrLose.
	/// </summary>
	bool isWinCurrent;

	public PHASE Phase { get { return phase;  } }

	public bool IsWinCurrent { get { return isWinCurrent; } }

	/// <summary>
	/// Searches by hierarchy path on every call. If Canvas/timer is missing, Find returns null and
	/// GetComponent throws.
	/// </summary>
	public static GvGTimer getInstance ()
	{
		GameObject win = GameObject.Find ("Canvas/timer");
		return win.GetComponent<GvGTimer> ();
	}
	/// <summary>
	/// Caches scene objects by name before reset runs, because initPhase needs the cached UI
	/// objects. A missing HP counter object throws here.
	/// </summary>
	void Start ()
	{
		timerText = gameObject.transform.Find ("timerText").GetComponent<Text> ();
		audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
		photonView = GetComponent<PhotonView> ();
		scrollView = GameObject.Find ("ScrollView");
		giveupBtn = GameObject.Find ("GiveupBtn");
		autoBtn = GameObject.Find ("AutoBtn");
		cameraMove = GameObject.Find("CameraMove");
		gvgHPCounterPlayer = GameObject.Find("Canvas/playerHp").GetComponent<GvGHPCounter>();
		gvgHPCounterEnemy = GameObject.Find("Canvas/enemyHp").GetComponent<GvGHPCounter>();

		langId = PreviewLabs.PlayerPrefs.GetInt ("langId");
		mntMinusRatio   = PreviewLabs.PlayerPrefs.GetFloat("mntMinusStatus", 0f);
		seaMinusRatio   = PreviewLabs.PlayerPrefs.GetFloat("seaMinusStatus", 0f);
		rainMinusRatio  = PreviewLabs.PlayerPrefs.GetFloat("rainMinusStatus", 0f);
		snowMinusRatio  = PreviewLabs.PlayerPrefs.GetFloat("snowMinusStatus", 0f);

		maxKassenSec = GetRemainKassenTime ();

		reset ();
	}
	/// <summary>
	/// ステージ選択に戻りシーンを再表示した場合にコールする
	/// </summary>
	public void restart(){
		phase = PHASE.INITIALIZE;
		enabled = false; 
	}
	/// <summary>
	/// Reloads the remaining battle time, refills both countdowns and applies the current phase.
	/// </summary>
	private void reset ()
	{
		remainKassenSec = GetRemainKassenTime ();
		remainUpdateRemoteTimerSec = updateRemoteTimerSec;
		remainCheckWinLoseTime = checkWinLoseTime;
		initPhase();
	}
	/// <summary>
	/// Sets remainPhaseSec for the entered phase. INITIALIZE and END keep the previous value. Units
	/// can move and the battle UI is visible only in BATTLE.
	/// </summary>
	private void initPhase ()
	{
		
		Debug.Log("initPhase:" + Phase.ToString());
		var color = listColor [( int )phase];
		bool isVisibleTime = false;
		switch (phase) {
			case PHASE.WAIT_START:
				remainPhaseSec = maxWaitStart;
				break;
			case PHASE.STRATEGY:
                remainPhaseSec = maxStrategyPhaseSec;
			break;
			case PHASE.BATTLE:
				// The maintenance check starts again every time BATTLE is entered, whether from
				// WAIT_START or from STRATEGY.
				GvGMaintenanceChecker.StartCheck();
				// Both counters then drop by the same clamped delta, so they reach 0 on the same
				// frame. The Update guard remainKassenSec > 0 then stops switchPhase, and a battle
				// ends by time-up or by a side's life reaching zero.
				remainPhaseSec = remainKassenSec;
				isVisibleTime = true;
                break;
			case PHASE.RESULT:
				remainPhaseSec = maxResultPhase;
				break;
			case PHASE.WAIT_NEXT:
				remainPhaseSec = maxResultPhase;
				break;
		}

		switchBusyoMove(isMovableBusyoPhase());
		setEnableUI(isVisibleTime);
	}


	/// <summary>
	/// WAIT_START and STRATEGY go to BATTLE, BATTLE goes to STRATEGY, and RESULT and WAIT_NEXT go
	/// to END. Phases with no case keep their value but are still re-initialised.
	/// </summary>
	private void switchPhase ()
	{
		switch (phase) {
			case PHASE.WAIT_START:
				phase = PHASE.BATTLE;
				break;
			case PHASE.STRATEGY:
				phase = PHASE.BATTLE;
				break;
			case PHASE.BATTLE:
				phase = PHASE.STRATEGY;
				break;
			case PHASE.RESULT:
				phase = PHASE.END;
				break;
			case PHASE.WAIT_NEXT:
				phase = PHASE.END;
				// DoNextBattle runs before initPhase for END. On the master it also relays itself
				// to the other clients.
				DoNextBattle();
				break;
		}
		initPhase ();
	}

	/// <summary>
	/// 動作の切り替え
	/// </summary>
	/// <param name="isMovable">動作有効設定するならtrue、動作無効ならfalse</param>
	private void switchBusyoMove(bool isMovable){
		RigidbodyConstraints2D constraints = (isMovable)? RigidbodyConstraints2D.FreezeRotation : RigidbodyConstraints2D.FreezeAll;
		GameObject[] playerObjectList;
		playerObjectList = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject playerObject in playerObjectList)
		{
			// Throws if a unit with one of these tags has no Rigidbody2D.
			playerObject.GetComponent<Rigidbody2D>().constraints = constraints;

			var action = playerObject.GetComponent<AttackLong>();
			if(action != null){
				action.enabled = isMovable;
			}
		}

		playerObjectList = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject playerObject in playerObjectList)
		{
			playerObject.GetComponent<Rigidbody2D>().constraints = constraints;

			var action = playerObject.GetComponent<AttackLong>();
			if(action != null){
				action.enabled = isMovable;
			}
		}
		// FindGameObjectsWithTag returns only active objects, so SetActive(true) reaches only
		// bullets that are active at that moment.
		playerObjectList = GameObject.FindGameObjectsWithTag("PlayerBullet");
		foreach (GameObject playerObject in playerObjectList){
			playerObject.SetActive(isMovable);
		}

		playerObjectList = GameObject.FindGameObjectsWithTag("EnemyBullet");
		foreach (GameObject playerObject in playerObjectList){
			playerObject.SetActive(isMovable);
		}
	}
	/// <summary>
	/// Non-master clients only refresh the display here. Their timers and phase come from the
	/// master's RPCs.
	/// </summary>
	void Update ()
	{
		if (isTimeUp) {
			return;
		}
		if(phase == PHASE.END){
			return;
		}
		float deltaTime = UnityEngine.Time.deltaTime;
		// ホストアプリ＋開戦中にタイマーを進める
		if (PhotonNetwork.isMasterClient) {
			// Clamping at 0 lets updateTime and updateMessageNextKassen test for exactly 0.
			remainKassenSec = Math.Max (remainKassenSec - deltaTime, 0);
			if (phase != PHASE.INITIALIZE) {
				remainPhaseSec = Math.Max (remainPhaseSec - deltaTime, 0);
				if (remainKassenSec > 0 && remainPhaseSec <= 0) {
					switchPhase ();
				}
			}
			// リモートのタイムアウト
			remainUpdateRemoteTimerSec -= deltaTime;
			if (remainUpdateRemoteTimerSec <= 0) {
				// Adds the interval instead of resetting it, which keeps the cadence. For example,
				// with an interval of 0.2 and a 0.25 s frame, the counter goes to -0.05 and then
				// to 0.15.
				remainUpdateRemoteTimerSec += updateRemoteTimerSec;
				notifyTimerInfo (remainKassenSec, remainPhaseSec, phase);
			}
		}
		updateTime();

		// 戦闘中以外は勝利判定の実施を行わない
		if (phase == PHASE.BATTLE && PhotonNetwork.isMasterClient && isWinOrLose() && phase != PHASE.WAIT_NEXT) {
			SetPhase(PHASE.RESULT);
		}
	}

	/// <summary>
	/// The label shows truncated whole seconds, so 59.9 displays as 59. WAIT_NEXT shows the
	/// next-wave countdown and never triggers time-up.
	/// </summary>
	private void updateTime(){
		if (isTimeUp) {
			return;
		}
		// 経過時間
		if (timerText != null) {
			timerText.text = ((int)remainKassenSec).ToString();
		}
		if (phase == PHASE.WAIT_NEXT) {
			updateMessageNextKassen();
			return;
		}
		// 結果表示中は勝敗が出ているので時間切れにしない
		if (remainKassenSec == 0 && phase != PHASE.RESULT) {
			timeUp ();
		}
	}

	/// <summary>
	/// Time ran out with no winner, so attackers lose and defenders win. stopTimer runs last, so
	/// its END phase replaces any WAIT_NEXT set while the result was built.
	/// </summary>
	private void timeUp ()
	{
		Time.timeScale = 1;
		audioSources[5].Play();

		var canvasObj = GameObject.Find("Canvas").gameObject;
		setEnableUI(false);

		var isAttack = GvGDataStore.getInstance().MyGvGPlayer.IsAttack;
		if(isAttack){
			doGameOver();
		} else{
			doVictory();
		}
		stopTimer();
	}
	/// <summary>
	/// UIの表示設定
	/// </summary>
	/// <param name="isEnable">表示ならtrue、非表示ならfalse</param>
	private void setEnableUI(bool isEnable){
		if (scrollView != null) {
			scrollView.SetActive (isEnable);
		}
		if (giveupBtn != null) {
			giveupBtn.SetActive (isEnable);
		}
		if (autoBtn != null) {
			autoBtn.SetActive (isEnable);
		}
	}

	private void stopTimer(){
		isTimeUp = true;
		SetPhase(PHASE.END);
	}

	/// <summary>
	/// stageCount is 10 minus the stage id, plus one when the attacker lost or the defender won.
	/// For stage 7, a defender win gives 4. A count of 0 adds no stage suffix.
	/// </summary>
	private void showResult ( Color color, string message, bool isVictory)
	{
		var isAttack = GvGDataStore.getInstance().MyGvGPlayer.IsAttack;
		var shiro = GvGDataStore.getInstance().KassenShiro;
		var stageCount = 10 - shiro.GvGStageId;
		if((isVictory && !isAttack) || !isVictory && isAttack){
			stageCount ++;
		}

		GameObject canvasObj = GameObject.Find ("Canvas").gameObject;
		int langId = AppUtil.getLangId();

		string path = string.Empty;
		// Language id 3 loads a separate background prefab, and every other id loads the default
		// one.
		if(langId == 3){
			path = "Prefabs/PostKassen/backSChn";
		} else { //(langId == 日本語)
			path = "Prefabs/PostKassen/back";
		}

		GameObject WindowBack = Instantiate(Resources.Load(path)) as GameObject;
		WindowBack.transform.SetParent(canvasObj.transform);
		WindowBack.transform.localScale = new Vector2(115,105);
		WindowBack.transform.localPosition = new Vector2(0,0);

		if (isVictory) {
			string pathParti = "Prefabs/PostKassen/particle";
			GameObject particle = Instantiate(Resources.Load(pathParti)) as GameObject;
			particle.transform.SetParent(canvasObj.transform);
			particle.transform.localPosition = new Vector2(0,60);
		}

		// Messages longer than four characters get a smaller font size of 80.
		if (message.Length > 4) {
			GameObject.Find ("winlose").GetComponent<TextMesh> ().fontSize = 80;
		}

		GameObject.Find ("winlose").GetComponent<TextMesh> ().text = message;
		GameObject.Find ("winlose").GetComponent<TextMesh> ().color = color;

		int totaLife = GetMyBusyoHp();

		// DB書き込み
		GameObject shiroObj = GameObject.Find (Consts.Name.shiro);
		if(shiroObj != null){
			// Going through the property means that on the master this also clears the flag on the
			// other clients by RPC.
			IsDBWorking = false;
		}

		// Saves unit and castle HP and then removes every unit, before the result windows are
		// stacked on top.
		busouKaijyo();

		string path2 = "Prefabs/PostKassen/black";
		GameObject WindowBack2 = Instantiate(Resources.Load(path2)) as GameObject;
		WindowBack2.transform.SetParent(canvasObj.transform);
		WindowBack2.transform.localScale = new Vector2(600,400);
		WindowBack2.transform.localPosition = new Vector2(0,0);

		string path3 = "Prefabs/PostKassen/makimono";
		GameObject makimono = Instantiate(Resources.Load(path3)) as GameObject;
		makimono.transform.SetParent(canvasObj.transform);
		makimono.transform.localScale = new Vector2(1.6f,1.6f);
		makimono.transform.localPosition = new Vector2(0,-200);

		string path4 = "Prefabs/GvG/Kassen/itemList";
		GameObject itemList = Instantiate(Resources.Load(path4)) as GameObject;
		itemList.transform.SetParent(canvasObj.transform);
		itemList.transform.localScale = new Vector2(1.5f,1.5f);
		itemList.transform.localPosition = new Vector2(0,-200);

		GvGPlayer gvgPlayer = GvGDataStore.getInstance().MyGvGPlayer;
		int rankIdOld = gvgPlayer.RankId;

		UnityEngine.UI.Text textLife = itemList.transform.Find("life/lifeText").GetComponent<UnityEngine.UI.Text>();
		textLife.text = totaLife.ToString();
		gvgPlayer.HPNow = totaLife;

		string path6 = "Prefabs/GvG/Kassen/bttnList";
		GameObject bltList = Instantiate(Resources.Load(path6)) as GameObject;
		bltList.transform.SetParent(canvasObj.transform);
		bltList.transform.localScale = new Vector2(1.5f,1.5f);
		bltList.transform.localPosition = new Vector2(0,0);

		GameObject buttonRecovery = bltList.transform.Find("HpNowAdd").gameObject;
		GvGAddParametor script = buttonRecovery.GetComponent<GvGAddParametor>();
		script.PlayerInfo = gvgPlayer;

		GameObject buttonExit = bltList.transform.Find("nextbtn").gameObject;
		UnityEngine.UI.Text textKokudaka = itemList.transform.Find("kokudaka/kokudakaText").GetComponent<UnityEngine.UI.Text>();
		textKokudaka.text = string.Empty;

		// Both buttons stay hidden until waitDBWorking finishes and decides whether another wave
		// follows.
		buttonRecovery.SetActive(false);
		buttonExit.SetActive(false);

		//得点表示
		KuniInfo kuniInfo = new KuniInfo();
		var kuniName = kuniInfo.getKuniName( GvGDataStore.getInstance().KassenKuniId, AppUtil.getLangId());
		var strShiroIndex = isAttack ? 369 : 370;

		var stageName = string.Format(Message.GetMessage(strShiroIndex), kuniName);
		var strStageCount = stageCount == 0 ? string.Empty : string.Format(Message.GetMessage( 372 ), stageCount);
		itemList.transform.Find("stageName/stageNameValue").GetComponent<UnityEngine.UI.Text> ().text = stageName + strStageCount;

		bool isExistNextWave = false;
		// A next wave exists when the attacker won or the defender lost, unless the stage is 10.
		// WAIT_NEXT then counts down maxResultPhase, and switchPhase calls DoNextBattle.
		if( (isVictory && isAttack) || ( !isVictory && !isAttack ) ){
			if(shiro.GvGStageId != 10){
				isExistNextWave = true;
				//次の攻略には○秒後にしか挑めない
				messageNextKassen = Message.MakeMessage(373);
				messageNextKassen.GetComponent<RectTransform>().localPosition = new Vector2(0,-20);
				RectTransform rect = messageNextKassen.GetComponent<RectTransform>();
				rect.sizeDelta = new Vector2(1000,100);
				messageNextKassen.GetComponent<FadeuGUI>().enabled = false;
				SetPhase(PHASE.WAIT_NEXT);
				updateMessageNextKassen();
			}
		}

		// The ally reward is given only when the player has an ally daimyo id and no next wave
		// follows.
		bool isEnableDoumeiMessage = GvGDataStore.getInstance().MyGvGPlayer.KassenDoumeiDaimyoId != 0 && !isExistNextWave;
		if(isEnableDoumeiMessage){
			int busyoDamaCount = GvGConsts.DoumeiSansenBusyoDama.getRandomNum();
			itemList.transform.Find("busyodama/busyodamaText").GetComponent<UnityEngine.UI.Text>().text = busyoDamaCount.ToString();
			BusyoDama.add(busyoDamaCount, true);
		}
		itemList.transform.Find("busyodama").gameObject.SetActive(isEnableDoumeiMessage);

		StartCoroutine(waitDBWorking(isExistNextWave, buttonRecovery, buttonExit, gvgPlayer, totaLife, script, rankIdOld, textKokudaka, textLife));
	}

	/// <summary>
	/// Runs in order: optional CPU growth on the master, waiting for the DB flag, refetching the
	/// player, an optional rank-up check, then exit or showing the buttons.
	/// </summary>
	private IEnumerator waitDBWorking(bool isExistNextWave, GameObject buttonRecovery, GameObject buttonExit 
		, GvGPlayer gvgPlayerOld, int totaLife, GvGAddParametor script, int rankIdOld, UnityEngine.UI.Text textKokudaka, UnityEngine.UI.Text textLife){
		WaitPanel waitPanel = WaitPanel.Show();
		// This flag also serves as the wait condition. The growth callback clears it, which
		// releases the WaitWhile.
		bool isWorkingCPUGrowUp = !isExistNextWave;
		if(isWorkingCPUGrowUp && PhotonNetwork.isMasterClient){
			// 育成。なお、次の攻略ステージ戦う場合育成やる必要無し
			GvGDataStore.getInstance().growUpCPUBusyo(e=>{
				isWorkingCPUGrowUp = false;
			});
			yield return new WaitWhile(()=>isWorkingCPUGrowUp);
		}
		// isDBWorking starts true, so this waits until the IsDBWorking setter or the
		// resetDBWorkingFlag RPC clears it.
		yield return new WaitWhile (() => isDBWorking == true);//dbセーブ終わるまで待ち
		List<string> listUserId = new List<string>(){gvgPlayerOld.UserId};
		bool isEnd = false;
		// On an error or an empty list, isEnd is still set, so the WaitUntil below cannot block
		// forever.
		GvGDataStore.getGvGPlayerListAsyncFromUserId( listUserId, (e, list)=>{
			if(e == null && list.Count > 0){
				var playerNew = list[0];
				playerNew.HPNow = totaLife;
				if(script != null){
					script.PlayerInfo = playerNew;
				}
				if(textKokudaka != null){
					textKokudaka.text = playerNew.KunkouKassen.ToString();
				}
				int newTotalHp = playerNew.GetTotalHP();
				// ランクが上がったならマイページメニューのHPを総HPにしたい
				if(GvGController.GetOldGvGRank() != playerNew.RankId){
					totaLife = newTotalHp;
					GvGController.CheckRankUp( e2=>{
						isEnd = true;
					});
				} else {
					isEnd = true;
				}

				if(textLife != null){
					textLife.text = string.Format( "{0}/{1}" , totaLife, newTotalHp );
				}
			} else {
				isEnd = true;
			}
		});

		yield return new WaitUntil(()=>isEnd);
		waitPanel.Close();
		// Without a next wave the master bumps the shared battle counter, and every client leaves
		// the battle scene.
		if(!isExistNextWave){
			if(PhotonNetwork.isMasterClient){
				GvGSyncDataManager.IncrementData(GvGSyncData.Column.kassen);
			}
			BackStageButton.doExitKassenScene(true, 472);
		}	 else {
			if(gameObject != null){
				buttonRecovery.SetActive(true);
				buttonExit.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Caches the format string on first use and fills in the phase time as whole seconds. When the
	/// battle time reaches 0, it switches to the closing message and stops the timer for good.
	/// </summary>
	private void updateMessageNextKassen(){
		if(messageNextKassen != null){
			if(formatMessageNextKassen == null){
				formatMessageNextKassen = Message.GetMessage(373);
			}
			var message = string.Format(formatMessageNextKassen, (int)remainPhaseSec);
			if(remainKassenSec == 0){
				message = Message.GetMessage(374);
				SetPhase(PHASE.END);
				isTimeUp = true;
			}
			messageNextKassen.transform.Find ("MessageText").GetComponent<UnityEngine.UI.Text> ().text = message;
			messageNextKassen.GetComponent<Button>().enabled = false;
		}

	}

	/// <summary>
	/// The blue result colour and sound index 4 mark a defeat.
	/// </summary>
	private void doGameOver(){
		var message = string.Empty;
		if(GvGDataStore.getInstance().MyGvGPlayer.IsAttack){
			// 残念ながら、チームは攻略しきれなかった。（時間切れ）or 残念ながら、チームは玉砕した。
			var strIndex = (remainKassenSec > 0)?366:286;
			message = Message.GetMessage(strIndex);
		}else {
			// 残念ながら、チームは城を守りきれなかった。
			message = string.Format(Message.GetMessage( 368 ), GvGDataStore.getInstance().KassenShiro.GetName());
		}
		showResult(UnityEngine.Color.blue, message, false);
		audioSources[4].Play();
	}
	/// <summary>
	/// The red result colour and sound indexes 3 and 7 mark a victory.
	/// </summary>
	private void doVictory(){
		var isAttack = GvGDataStore.getInstance().MyGvGPlayer.IsAttack;
		var shiroName = GvGDataStore.getInstance().KassenShiro.GetName();
		var message = (isAttack)?string.Format(Message.GetMessage(365), shiroName): //{0}の城を、攻略したぞ。
									Message.GetMessage(367);//天下界から開戦中の城はすべて消滅した。
		showResult(UnityEngine.Color.red, message, true);
		audioSources[3].Play();
		audioSources[7].Play();
	}

	//自兵を破棄する
	public void busouKaijyo(){
		// 解散した武将の情報を更新する(対プレイヤー武将用)
		updateBusyoHpNowAll();

		// 両方の解散
		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player")){
			obj.DestroyObject(false);
		}
		foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Enemy")){
			obj.DestroyObject(false);
		}
	}
	/// <summary>
	/// Range(0, 2) returns 0 or 1, so each result has an even chance.
	/// </summary>
	public static bool getRandomBool ()
	{
		//Random.Range ははminを含むがmaxはふくまない
		return UnityEngine.Random.Range (0, 2) == 0;
	}

	/// <summary>
	/// The master relays its timers to the others, and the receivers adopt them. initPhase runs
	/// only when the phase actually changes, so its freezing and maintenance start are not repeated
	/// every broadcast.
	/// </summary>
	[PunRPC]
	public void notifyTimerInfo (float kassenSec, float phaseSec, PHASE remotePhase)
	{
		if(PhotonNetwork.isMasterClient){
			// NOTE.
			// Unityの仕様上、自分以外が対象の場合は"Others"、自分でも処理する場合は"All"とする必要あり
			// "Other"をすると自分自身にはRPCが届かない'
			photonView.RPC ("notifyTimerInfo", PhotonTargets.Others, kassenSec, phaseSec, remotePhase);
		}else{
			// 枢城タイマーは必ずホストから送られるのでホストではないほうは書き換えてはならない
			remainKassenSec = kassenSec;
			remainPhaseSec = phaseSec;
			if(phase != remotePhase){
				phase = remotePhase;
				initPhase();
			}
		}

		updateTime();
	}

	/// <summary>
	/// The player counter is checked first, so if both lives reach 0 on the same frame, the
	/// player-side result decides the outcome.
	/// </summary>
	private bool isWinOrLose(){
		var isAttack = GvGDataStore.getInstance().MyGvGPlayer.IsAttack;
		if(isAttack){
			if(gvgHPCounterPlayer.Life == 0){
				NotifyWinOrLose(false, isAttack);
				return true;
			} else if(gvgHPCounterEnemy.Life == 0){
				NotifyWinOrLose(true, isAttack);
				return true;
			}
		} else {
			if(gvgHPCounterPlayer.Life == 0){
				NotifyWinOrLose(true, isAttack);
				return true;
			} else if(gvgHPCounterEnemy.Life == 0){
				NotifyWinOrLose(false, isAttack);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// isWin is relative to the sender's side isAttack. A defender receiving (true, true) has a
	/// different side and isWin is true, so it shows game over.
	/// </summary>
	[PunRPC]
	public void NotifyWinOrLose(bool isWin, bool isAttack){
		if(PhotonNetwork.isMasterClient){
			photonView.RPC ("NotifyWinOrLose", PhotonTargets.Others, isWin, isAttack);
			this.isWinCurrent = isWin;
		}
		var currentIsAttack = GvGDataStore.getInstance().MyGvGPlayer.IsAttack;
		if((isWin && isAttack == currentIsAttack) || (!isWin && isAttack != currentIsAttack)){
			doVictory();
		} else {
			doGameOver();
		}
	}
	//攻略の勝敗終了時に、自槍の兵力を更新する
	private void updateBusyoHpNow(string tag, bool isExceptMyBusyo){
		var dataStore = GvGDataStore.getInstance();
		GameObject[] playerObjectList = GameObject.FindGameObjectsWithTag(tag);
		foreach(var playerObject in playerObjectList){
			var avator = playerObject.GetComponent<GvGAvator>();
			if(avator != null && avator.PlayerInfo != null){
				var objectId = avator.PlayerInfo.ObjectId;
				var totalHp = -1;
				if( tag == Consts.TAG_PLAYER ){
					//自城はhp９：３：３に状態が変わると集計ができないのでここで集計
					var playerHp = playerObject.GetComponent<PlayerHP>();
					if(playerHp != null){
						totalHp      = (int)playerHp.getTotalLife();
					}
				} else {
					var enemyHp = playerObject.GetComponent<EnemyHP>();
					if(enemyHp != null){
						totalHp      = (int)enemyHp.getTotalLife();
					}
				}

				if(totalHp != -1){
					// 除外指定の場合自分の兵力は更新しない
					if(!isExceptMyBusyo || !(objectId == dataStore.MyGvGPlayer.ObjectId)){
						GvGDataStore.updateHpNow (objectId, totalHp);
						Debug.Log("update hpNow:" + avator.PlayerInfo.UserName + " = " + totalHp);
					}
				}

			}
			// Runs for every tagged object, including objects without an avatar. Objects that are
			// not castles return at once.
			updateShiroTorideHp(playerObject.GetComponent<GvGShiroInstance>());
		}
	}

	private void updateShiroTorideHp(GvGShiroInstance gvgShiroInstance){
		if(gvgShiroInstance == null){
			return;
		}
		var objectId = gvgShiroInstance.ObjectId;
		// A castle or fort instance must carry an EnemyHP component, or this line throws.
		int hpNow = (int)gvgShiroInstance.gameObject.GetComponent<EnemyHP>().life;
		switch (gvgShiroInstance.Type){
		case GvGShiroInstance.TYPE.Shiro:
			//ラスボスは最低500残しておかないといけない
			if ( hpNow < GvGShiro.MIN_HP && GvGDataStore.getInstance().KassenShiro.GvGStageId == 10) {
				hpNow = GvGShiro.MIN_HP;
			}
			GvGDataStore.updateShiroHP(objectId, hpNow);
			break;
		case GvGShiroInstance.TYPE.Toride:
			GvGDataStore.updateTorideHP(objectId, hpNow);
			break;
		}
	}

	/// <summary>
	/// Non-master clients skip the HP writes but still run the CPU recovery.
	/// </summary>
	public void updateBusyoHpNowAll(bool isExceptMyBusyo = false){
		if(PhotonNetwork.isMasterClient){
			updateBusyoHpNow(Consts.TAG_PLAYER, isExceptMyBusyo);
			updateBusyoHpNow(Consts.TAG_ENEMY, isExceptMyBusyo);
		}
		//防衛ならHPを回復させる。防衛しか呼ばれないメソッドなので回復させる処理をここに入れている。
		GvGDataStore.getInstance ().recoveryCPUPlayerHPForKassen ();
	}
	/// <summary>
	/// 初期化完了通知
	/// </summary>
	public void NotifyInitialized ()
	{
		SetPhase(PHASE.WAIT_START);
	}

	/// <summary>
	/// Changes the phase only locally. Other clients pick it up from the next notifyTimerInfo,
	/// which compares phases.
	/// </summary>
	public void SetPhase (PHASE phase)
	{
		this.phase = phase;
		initPhase ();
	}
	/// <summary>
	/// 自身が操作できる最初のキャラクターを返す
	/// </summary>
	/// <returns></returns>
	private GameObject getMyBusyoObject ()
	{
		PhotonView[] photonViewArray = GameObject.FindObjectsOfType<PhotonView> ();
		if(photonViewArray != null){
			foreach (var photonView in photonViewArray) {
				// 誰かが作った誰かが操作できるバージョン
				var gvgAvator = photonView.gameObject.GetComponent<GvGAvator> ();
				if(gvgAvator != null  && gvgAvator.IsMine){
					return gvgAvator.gameObject;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Reads HPNow through GvGGameScene's data store instead of the GvGDataStore singleton used
	/// elsewhere.
	/// </summary>
	private int GetMyBusyoHp ()
	{
		// 取得するときは必ずDBからやる
		var playerGvG = GvGGameScene.getInstance().DataStore.MyGvGPlayer;
		return playerGvG.HPNow;
	}

	[PunRPC]
	public void DoNextBattle(){
		if(PhotonNetwork.isMasterClient){
			photonView.RPC ("DoNextBattle", PhotonTargets.Others);
		}
		if(messageNextKassen != null){
			Destroy(messageNextKassen);
		}

		if(GvGDataStore.getInstance().MyGvGPlayer.HPNow == 0){
			Message.MakeMessage(400);
			GvGGameScene.getInstance().switchSceneToMain(0.5f);
			return;
		}

		var shiro = GvGDataStore.getInstance().KassenShiro;
		if (shiro.GvGStageId == 10) {
			return;
		}
		removeAllOldObject();
		GvGGameScene.getInstance().switchWave();
	}

	//開戦終了時間を取得する
	private float GetRemainKassenTime ()
	{
		GvGMainTimer mainTimer = GvGMainTimer.getInstance();
		DateTime now = mainTimer.Now;
		// 開戦時間外なら再読み込みしなくても0を渡せばゲームオーバーシーンへ行くはず
		GvGKassenTime kassenTime = mainTimer.getInKassenTime();
		float remainKassenSec = 0;
		if (kassenTime != null) {
			TimeSpan remain = kassenTime.getEndDateTime (now) - now;
			remainKassenSec = (float)remain.TotalSeconds;
		}
		if(mainTimer.isDebugEnableKassenAnytime){
			remainKassenSec = mainTimer.debugKassenRemainSecond;
		}
		return remainKassenSec;
	}

	public bool isMovableBusyoPhase(){
		return phase == PHASE.BATTLE;
	}

	/// <summary>
	/// FindObjectsOfTypeAll also finds inactive objects, so this reaches bullets that were switched
	/// off earlier. IndexOf &gt; 0 matches names that contain "(Clone)" after at least one
	/// character.
	/// </summary>
	public void removeAllOldObject(){
		removeObjectsWithTag(Consts.TAG_PLAYER);
		removeObjectsWithTag(Consts.TAG_ENEMY);
		removeObjectsWithTag(Consts.TAG_PLAYER_HATA);
		removeObjectsWithTag(Consts.TAG_PLAYER_BULLET);
		removeObjectsWithTag(Consts.TAG_ENEMY_BULLET);

		Destroy (GameObject.Find("wall"));	//古い城壁削除

		UnityEngine.Object[] objArray = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		foreach(UnityEngine.Object obj in objArray)
		{
			if(obj != null && obj.name.IndexOf("(Clone)") > 0){
				Debug.Log("objname:" + obj.name);
				DestroyImmediate(obj);
			}
		}
	}
	private void removeObjectsWithTag(string tag){
		// Players and enemies go through DestroyObject(true), and every other tag uses a plain
		// Destroy.
		bool isCharactor = ( tag == Consts.TAG_PLAYER) || (tag == Consts.TAG_ENEMY );
		GameObject[] objects = GameObject.FindGameObjectsWithTag (tag);
		foreach (var obj in objects) {
			if(isCharactor){
				Debug.Log("removeObjectsWithTag:" + tag + " parent=" + ((obj.transform.parent != null)?obj.transform.parent.name : "null"));
				obj.DestroyObject(true);
			} else {
				Destroy(obj);
			}
		}
	}

	/// <summary>
	/// Starts true, so waitDBWorking blocks until a save path clears it.
	/// </summary>
	bool isDBWorking = true;

	/// <summary>
	/// The property has a setter only. Clearing it on the master is relayed to the others, and
	/// receivers are not master, so the RPC is not sent back.
	/// </summary>
	public bool IsDBWorking
	{
		set
		{
			isDBWorking = value;
			if(!isDBWorking && PhotonNetwork.isMasterClient){
				photonView.RPC ("resetDBWorkingFlag", PhotonTargets.Others);
			}

		} 
	}

	/// <summary>
	/// Returns true in RESULT, WAIT_NEXT and END.
	/// </summary>
	public bool isCloseDialogPhase(){
		switch(phase){
		case PHASE.RESULT:
		case PHASE.WAIT_NEXT:
		case PHASE.END:
			return true;
		default:
			break;
		}
		return false;
	}

	[PunRPC]
	public void resetDBWorkingFlag(){
		IsDBWorking = false;
	}

	/// <summary>
	/// AudioSourceを持っているオブジェクトが破壊されてしまうので、
	/// </summary>
	/// <param name="isWin"></param>
	/// <param name="isAttack"></param>
	public void showResultScreen(bool isWin, bool isAttack){
		var timer = GvGTimer.getInstance();
		if(Phase == PHASE.WAIT_NEXT || Phase == PHASE.RESULT){
			StartCoroutine(showResultScreenAsync(isWin, isAttack));	
		}
	}
	/// <summary>
	/// Waits until Start has filled audioSources, then clears the DB flag and shows the result. On
	/// the master, NotifyWinOrLose also relays the result to the other clients.
	/// </summary>
	private IEnumerator showResultScreenAsync(bool isWin, bool isAttack){
		yield return new WaitUntil(()=> !(audioSources == null) );
		// DBのWorkingフラグを切り替える
		resetDBWorkingFlag();
		NotifyWinOrLose(isWin, isAttack);
	}

	/// <summary>
	/// The integer values index listColor, so adding or reordering a value means changing that
	/// array too.
	/// </summary>
	public enum PHASE
	{
		INITIALIZE = 0,// ひとまず初期化 
		WAIT_START = 1, //戦が始まるので待つ
		STRATEGY = 2, //戦略陣形立て状態中
		BATTLE = 3, //戦中
		RESULT = 4, //結果表示中
		WAIT_NEXT = 5, //次の戦に進むタイミングを待つ
		END = 6, //終了状態 結果表示後はここに
	}
}
