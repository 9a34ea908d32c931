/*
 * Drives the Bouryaku menu of the GvG screen from one click handler that picks its action by the
 * clicked GameObject's name. The same component sits on the menu button, the board's entry
 * buttons, confirm buttons, list slots and tabs. A parent instance copies the player, the created
 * board and computed values such as successRatio into the child instances it sets up, and those
 * children act on that state when they are clicked in turn. Actions spend Hyourou, add Kunkou
 * locally and through GvGDataStore, write or delete GvGBouryaku records and refresh header texts,
 * while tabs and slots fill lists from asynchronous GvGDataStore callbacks that close a WaitPanel
 * when they finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NCMB;
using PreviewLabs;

/// <summary>
/// One MonoBehaviour type serves every button role; which fields matter depends on the GameObject
/// name, and most are filled by another instance of this class, through direct field writes or
/// setCyouryakuInfo, before this instance is clicked.
/// </summary>
public class GvGMenuBouryaku : MonoBehaviour
{
	// Prefab
	public GameObject Bouryaku;

	/* Cyouhou Prefab で使う */
	private float successRatio;
	/// <summary>
	/// The acting player; on child buttons it is assigned by the instance that built the board, and
	/// confirm branches add Kunkou to this in-memory object alongside the GvGDataStore.addKunkou
	/// call.
	/// </summary>
	private GvGPlayer myGvGPlayer;
	/// <summary>
	/// Target of a Cyouryaku or Tsuihou confirm; it is set only through setCyouryakuInfo, so a
	/// confirm button has it only after a slot was clicked.
	/// </summary>
	private GvGPlayer targetGvGPlayer;
	/// <summary>
	/// Passed down from the Bouryaku button to Betray and Tsuihou and forwarded as the last
	/// argument of their Show calls; in the own-house case Tsuihou and Boucyou get it set to true
	/// regardless of this instance's value.
	/// </summary>
	public bool visibleFlg;
	private bool destShiroFlg;
	private GvGToride gvgToride;
	private GvGShiro gvgShiro;

	/* Cyouryaku Prefab で使う */
	public float minus;
	/// <summary>
	/// plus and minus are the Kunkou gain and Hyourou cost of a confirm; the CyouryakuConfirm
	/// branch reads them as they are at click time, while the TsuihouConfirm branch overwrites them
	/// with 5 and 50 when Bouryaku is not null. Both are cast to int, so fractions are dropped.
	/// </summary>
	public float plus;
	/// <summary>
	/// Container whose children are the slots of a list; slot clicks recolour its children, and tab
	/// clicks fill it only while it has no children, which keeps a repeated tab click from adding
	/// duplicate slots.
	/// </summary>
	public GameObject content;
	/// <summary>
	/// Each tab branch shows EnableBoard and hides DisableBoard1 and DisableBoard2, so each tab
	/// button has its own panel wired as EnableBoard and the other two panels as the hidden pair.
	/// </summary>
	public GameObject EnableBoard;
	public GameObject DisableBoard1;
	public GameObject DisableBoard2;
	/// <summary>
	/// Record a slot stands for; getPlayerListForCyouryaku assigns it on each slot and
	/// setCyouryakuInfo carries it to the confirm button, where it is either the base whose total
	/// is raised or the Tsuihou entry being voted on.
	/// </summary>
	private GvGBouryaku gvgBouryaku;

	/* 謀略履歴のList */
	public List<GvGBouryaku> GvGBouryakuList;
	/* 誰のデータか(Cyouhouの際に使う) */
	public List<GvGPlayer> GvGPlayerList;
	/* 陣取り数の投票結果を記録するList */
	public List<GvGVote> GvGVoteList;
	/* 調略された拠点リスト */
	public List<int> locationList;
	/* Daimyo家を記録した変数 */
	public int daimyoId;

	// 謀略を行うクラス
	
	public void OnClick()
	{
		// SEの取得
		AudioSource[] SEController = GameObject.Find("SEController").GetComponents<AudioSource>();

		// Instance used for getMessage and makeMessage in the confirm branches; the other branches
		// use the static Message.MakeMessage.
		Message message = new Message();

		/* 謀略がクリックされたら */
		if (this.name == "Bouryaku")
		{
			// SE再生　決定
			SEController[0].Play();

			// Here Bouryaku is the board prefab; the new instance is written into the child
			// buttons' Bouryaku field below, so for those children Bouryaku means the live board
			// that UpdateHeader writes into.
			GameObject prefabBouryaku = Instantiate(Bouryaku);

			// パネルを生成
			prefabBouryaku.transform.SetParent(GameObject.Find("Panel").transform);
			// Vector2 converts to Vector3 with z set to 0, so these assignments also zero the z
			// scale and z position.
			prefabBouryaku.transform.localScale = new Vector2(1f, 1.3f);
			prefabBouryaku.transform.localPosition = new Vector2(0, 0);
			// The sorting layer is switched on the whole Canvas, not only on the new board.
			GameObject.Find("Canvas").GetComponent<Canvas>().sortingLayerName = "UI";

			/** ヘッダー部分 **/
			string resourcesKamon = "Prefabs/Kamon/MyDaimyoKamon/" + GvGMenuInfo.getInfo().daimyoId.ToString();
			// Resources.Load returns null for a missing path, and the as cast keeps that null, so
			// a daimyoId with no matching sprite leaves the Kamon image without a sprite.
			prefabBouryaku.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(resourcesKamon, typeof(Sprite)) as Sprite;
			prefabBouryaku.transform.Find("DaimyoKuni").GetComponent<Text>().text = GvGMenuInfo.getInfo().daimyoName + "家";

			// Slotを生成
			GameObject content = prefabBouryaku.transform.Find("ScrollView").transform.Find("Content").gameObject;

			// The acting player is read from the scene's GvGDataStore object once here and then
			// handed to every child button.
			GvGDataStore dataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();	// DataStore取得
			myGvGPlayer = dataStore.MyGvGPlayer;		// 自プレイヤーの情報を取得

			// Headerの更新
			this.UpdateHeader(prefabBouryaku, myGvGPlayer);

			/* 自家で謀略がクリックされたら */
			if (GvGMenuInfo.getInfo().myDaimyoFlg)
			{
				// 凸防鑑放を削除
				Destroy(content.transform.Find("Cyouhou").gameObject);
				Destroy(content.transform.Find("Cyousa").gameObject);
				Destroy(content.transform.Find("Destroy").gameObject);
				Destroy(content.transform.Find("Betray").gameObject);

				// 追放を作成
				GameObject tsuihou = content.transform.Find("Tsuihou").gameObject;
				// Each entry button is a separate GvGMenuBouryaku; writing myGvGPlayer and
				// Bouryaku onto it now is what lets its own OnClick later know the player and the
				// board whose header it refreshes.
				tsuihou.GetComponent<GvGMenuBouryaku>().myGvGPlayer = myGvGPlayer;
				tsuihou.GetComponent<GvGMenuBouryaku>().Bouryaku = prefabBouryaku;
				tsuihou.GetComponent<GvGMenuBouryaku>().visibleFlg = true;
				// 謀兵を作成
				GameObject boucyou = content.transform.Find("Boucyou").gameObject;
				boucyou.GetComponent<GvGMenuBouryaku>().myGvGPlayer = myGvGPlayer;
				boucyou.GetComponent<GvGMenuBouryaku>().Bouryaku = prefabBouryaku;
				boucyou.GetComponent<GvGMenuBouryaku>().visibleFlg = true;
			}
			else
			{
				// For another house, Boucyou is removed and the remaining entries get a success
				// chance derived from the DFC of the players in GvGMenuInfo's list.
				Destroy(content.transform.Find("Boucyou").gameObject);
				// Sum of DFC over every player in that list; it stays 0 when the list is empty or
				// every DFC is 0.
				int totalDfc = 0;
				foreach (GvGPlayer gvgPlayer in GvGMenuInfo.getInfo().gvgPlayerList)
				{
					totalDfc += gvgPlayer.DFC;         //全プレイヤーのDFC値を足す
				}

				//調査・調略・凸の成功確率(自分のDFC値/敵家の防DFC値の合計)
				//DFCの上限は「自分がこの家の絶対君主だったら」90％
				//DFCの下限は「他の家全員が絶対君主だったら」5％
				float ratio = 0;
				int gasshou = 0;
				int zenrin = 0;
				int toride = 0;
				// The share is the acting player's DFC over the summed DFC. Example: DFC 30
				// against a total of 200 gives 0.15.
				if (totalDfc != 0)
				{
					ratio = (float)myGvGPlayer.DFC / (float)totalDfc;
				}
				else
				{
					// With a total of 0 the raw DFC is used as the ratio, so any DFC of 1 or more
					// is clamped to 0.9 below and a DFC of 0 is raised to 0.05.
					ratio = myGvGPlayer.DFC / 1f;
				}
				// The clamp keeps the ratio within 0.05..0.9, so the displayed chance lies between
				// 5 and 90 percent.
				if (ratio < 0.05f)
				{
					ratio = 0.05f;
				}
				else if (ratio > 0.9f)
				{
					ratio = 0.9f;
				}
				// Converted to percent and rounded up. Example: 0.15 gives 15 and gasshou 15;
				// 0.123 gives 12.3 and gasshou 13.
				ratio = ratio * 100;
				gasshou = Mathf.CeilToInt(ratio);		// 小数点切り上げ処理
				zenrin = Mathf.CeilToInt(ratio * 2);
				toride = Mathf.CeilToInt(ratio * 2);

				// 凸を作成
				GameObject cyouhou = content.transform.Find("Cyouhou").gameObject;
				cyouhou.transform.Find("Dfc").GetComponent<Text>().text = myGvGPlayer.DFC.ToString();
				cyouhou.transform.Find("Ratio").GetComponent<Text>().text = gasshou.ToString() + "%";
				// The percent value becomes the Cyouhou button's successRatio; the Cyouhou branch
				// copies it on to the confirm button, which compares a random roll against it.
				cyouhou.GetComponent<GvGMenuBouryaku>().successRatio = gasshou;
				cyouhou.GetComponent<GvGMenuBouryaku>().myGvGPlayer = myGvGPlayer;
				cyouhou.GetComponent<GvGMenuBouryaku>().Bouryaku = prefabBouryaku;
				// 調略を作成
				GameObject betray = content.transform.Find("Betray").gameObject;
				betray.GetComponent<GvGMenuBouryaku>().myGvGPlayer = myGvGPlayer;
				betray.GetComponent<GvGMenuBouryaku>().Bouryaku = prefabBouryaku;
				// Betray and Tsuihou inherit visibleFlg only when this Bouryaku button has it set;
				// otherwise they keep the value they already had.
				if (this.visibleFlg)
				{
					betray.GetComponent<GvGMenuBouryaku>().visibleFlg = true;
				}
				// 追放を作成
				GameObject tsuihou = content.transform.Find("Tsuihou").gameObject;
				tsuihou.GetComponent<GvGMenuBouryaku>().myGvGPlayer = myGvGPlayer;
				tsuihou.GetComponent<GvGMenuBouryaku>().Bouryaku = prefabBouryaku;
				if (this.visibleFlg)
				{
					tsuihou.GetComponent<GvGMenuBouryaku>().visibleFlg = true;
				}
			}
			///////////////////////////////////////////////////////
		}
		// 謀略>凸 がクリックされたら
		else if (this.name == "Cyouhou")
		{
			// The wait panel stays up until the server reply arrives and is closed first thing in
			// the callback, before either error or result is looked at.
			WaitPanel waitPanel = WaitPanel.Show();

			/* 直近5回以内に凸を行ったかを確認 */
			GvGDataStore.getGvGBouryakuAsync(
				GvGBouryaku.Type.Chouhou,
				myGvGPlayer.GvGDaimyoId,			// 自分の家 
				GvGMenuInfo.getInfo().daimyoId,		// 標的の家
				GvGMenuInfo.getInfo().kuniId,		// 国Id
				// gvgBouryakuList : 直近5回の検索値
				(e, gvgBouryakuList) => {
					waitPanel.Close();	// 待ち終了

					if (e != null)
					{
						SEController[4].Play();     // SE再生　キャンセル
						Message.MakeMessage(335); // サーバとの通信に失敗しました。
						return;
					}
					// Any record returned for this house pair and kuni blocks the attempt; only an
					// empty result goes on to the Hyourou check.
					if(gvgBouryakuList.Count > 0)
					{
						SEController[4].Play();     // SE再生　キャンセル
						Message.MakeMessage(390); // 陣取りを行うことはできません。
						return;
					}

					/* 表包の枚数検索 */
					int hyourouCount = Hyourou.get();

					/* 表包の枚数により行動を選別 */
					if(hyourouCount >= 10)
					{
								
						// SE再生　決定
						SEController[0].Play();
		
						// The confirm board is created only when at least 10 Hyourou are held; the
						// 10 are not taken here but when the confirm button is pressed.
						string resources = "Prefabs/GvG/Bouryaku/CyouhouConfirm";
						GameObject prefabCyouhouConfirm = Instantiate(Resources.Load(resources)) as GameObject;
						prefabCyouhouConfirm.transform.SetParent(GameObject.Find("Panel").transform);
						prefabCyouhouConfirm.transform.localScale = new Vector2(1, 1);
						prefabCyouhouConfirm.transform.localPosition = new Vector2(0, 0);

						// 陣取りを行うことを通知
						prefabCyouhouConfirm.transform.Find("Text").GetComponent<Text>().text = string.Format(prefabCyouhouConfirm.transform.Find("Text").GetComponent<Text>().text, GvGMenuInfo.getInfo().daimyoName);

						// The confirm button starts with empty fields after instantiation, so
						// successRatio, the player and the board are copied into it from this
						// button.
						GvGMenuBouryaku bouryaku = prefabCyouhouConfirm.transform.Find("CyouhouConfirm").GetComponent<GvGMenuBouryaku>();
						bouryaku.successRatio = successRatio;
						bouryaku.myGvGPlayer = myGvGPlayer;
						bouryaku.Bouryaku = Bouryaku;
					}
					else
					{
						// SE再生　キャンセル
						SEController[4].Play();
						// With fewer than 10 Hyourou no board is created and HyourouMovieMessage
						// is shown instead.
						Message.HyourouMovieMessage(true);
					}
				}
			);
		}
		/* 凸の 決定 がクリックされたら */
		else if (this.name == "CyouhouConfirm")
		{

			/* 表包の検索およびマイナス反映 */
			int hyourouCount = Hyourou.get();
			// The 10 Hyourou are taken before the roll, so they are spent whether the attempt
			// succeeds or fails.
			hyourouCount -= 10;

			Hyourou.set(hyourouCount, true);	// ローカルおよびNCMBを更新

			// Random.value lies in 0..1 inclusive, so probability lies in 0..100. Example: with
			// successRatio 15 a roll of 14.2 succeeds and 15.1 fails.
			float probability = UnityEngine.Random.value;
			probability *= 100f;

			// 陣取り成功判定
			if(probability <= successRatio)
			{
				// SE再生　はい
				SEController[3].Play();

				// 自分に軍狂+1をDB登録
				GvGDataStore.addKunkou(
					myGvGPlayer.ObjectId,
					1
				);
				// インスタンスに軍狂+1
				myGvGPlayer.Kunkou = myGvGPlayer.Kunkou + 1;
				// KunkouAcm is raised together with Kunkou so that both values on the in-memory
				// player match the +1 sent to the store.
				myGvGPlayer.KunkouAcm = myGvGPlayer.KunkouAcm + 1;

				// 国に陳情(謀略履歴)を残す
				string userId = PreviewLabs.PlayerPrefs.GetString("userId");
				// The record uses the same type, source house, target house and kuni as the lookup
				// in the Cyouhou branch, so a successful attempt is the kind of record that lookup
				// checks for; the DFC stored as its Score is what deleteCyouhou later divides by.
				GvGDataStore.InsertBouryakuAsync(
					userId,				// User_id
					"",					// Target_Gvg_User_id
					GvGBouryaku.Type.Chouhou,
					myGvGPlayer.GvGDaimyoId,
					GvGMenuInfo.getInfo().daimyoId,
					myGvGPlayer.DFC,
					GvGMenuInfo.getInfo().kuniId
				);

				// 《結果表示》
				message.makeMessage(message.getMessage(317)); // 調査に成功しました

				// 削除
				Destroy(gameObject.transform.parent.gameObject);
							
				// ヘッダーの更新
				this.UpdateHeader(Bouryaku, myGvGPlayer);

				// ヘッダーの更新
				GvGController.UpdateHyourouAndBusyoDama(myGvGPlayer);

				// 凸div を閉じる
				GameObject.Find("TouchBack(Clone)").GetComponent<CloseBoard>().onClick();
				// 敵プレイヤー国選択画面の更新
				GameObject.Find("KuniIconView").transform.Find(GvGMenuInfo.getInfo().kuniId.ToString()).GetComponent<GvGMenu>().OnClick();

				//全体チャットに送信
				ChatController.SendNotifyMessage(string.Format(Message.GetMessage(410) , myGvGPlayer.UserName , KuniInfo.GetKuniName(GvGMenuInfo.getInfo().kuniId)));
			}
			else 
			{
				// SE再生　キャンセル
				SEController[4].Play();

				// 削除
				Destroy(gameObject.transform.parent.gameObject);

				// 《結果表示》
				message.makeMessage(message.getMessage(318)); // 調査に失敗しました。
				
				// ヘッダーの更新
				this.UpdateHeader(Bouryaku, myGvGPlayer);

				// 表包のUIを更新
				GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourouCount.ToString();
			}
		}

		/* 謀略>調略 がクリックされたら */
		else if (this.name == "Betray")
		{
			// SE再生　決定
			SEController[0].Play();

			// Confirm_Cyouryakuを生成
			GvGCyouryakuConfirm.Show(
				null
				,myGvGPlayer
				,GvGMenuInfo.getInfo().gvgPlayerList	// 家内、国内のプレイヤーリスト取得
				,Bouryaku
				,gvgBouryaku
				,true
				,visibleFlg
			);
		}
		/* 調略(Conf)上のSlotがクリックされたら */
		else if (this.name == "CyouryakuSlot")
		{
			// SE再生　シフト
			SEController[2].Play();

			/* クリック前にクリックされていたSlotのカラーを元に戻す */
			Color originalColor	= new Color(0f, 0f, 0f, 0.5882353f);
			// The clicked slot gets the black tint and every other child of content the white
			// tint, both with the same alpha, so only one slot stands out at a time.
			Color selectColor = new Color(1f, 1f, 1f, 0.5882353f);

			// クリックしたSlotのみ背景の色を変える
			this.gameObject.GetComponent<Image>().color = originalColor;
			// Iterating a Transform visits only its direct children, so objects nested inside a
			// slot keep their colour.
			foreach (Transform childTransform in this.content.transform)
			{
				if (childTransform != this.gameObject.transform)
				{
					childTransform.GetComponent<Image>().color = selectColor;
				}
			}
			
			// The confirm button is looked up by name in the scene; GameObject.Find returns null
			// when no active object has that name. This slot's content, target and record are
			// written into it.
			GvGMenuBouryaku scriptConfirmCyouryaku = GameObject.Find("CyouryakuConfirm").GetComponent<GvGMenuBouryaku>();
			scriptConfirmCyouryaku.setCyouryakuInfo(
				this.content,
				myGvGPlayer,
				this.targetGvGPlayer,
				this.Bouryaku,
				this.gvgBouryaku
			);
		}
		// 謀略(Conf)>調略 の 決定 がクリックされたら
		else if (this.name == "CyouryakuConfirm")
		{
			// SE再生　はい
			SEController[3].Play();

			// そのプレイヤーの数値分表包を減らす
			Hyourou.sub((int)this.minus, true);

			// 自分に軍狂をDB登録
			GvGDataStore.addKunkou(
				myGvGPlayer.ObjectId,
				(int)this.plus
			);
			// インスタンスに軍狂を加算
			myGvGPlayer.Kunkou = myGvGPlayer.Kunkou + (int)this.plus;
			// When Bouryaku is set the confirm was reached from the player list and a Chouryaku
			// record with plus as its Score is written; plus is truncated to int for both the
			// store and the local copy, so they stay equal.
			myGvGPlayer.KunkouAcm = myGvGPlayer.KunkouAcm + (int)this.plus;

			// PlayerListで謀略ボタンから押された場合
			if (Bouryaku != null)
			{
				// プレイヤーから調略の履歴(謀略履歴)を残す
				GvGDataStore.InsertBouryakuAsync(
					myGvGPlayer.UserId,							// User_id
					targetGvGPlayer.UserId,						// Target_GvG_User_id
					GvGBouryaku.Type.Chouryaku,
					myGvGPlayer.GvGDaimyoId,
					targetGvGPlayer.GvGDaimyoId,
					(int)this.plus									// Score
				);

				// ヘッダー更新
				UpdateHeader(Bouryaku, myGvGPlayer);

				// 謀略先プレイヤー名
				string targetPlayerName = string.Format(message.getMessage(322), this.targetGvGPlayer.UserName);
				message.makeMessage(targetPlayerName); // 調略を成功させました

				//グループチャットに送信
				ChatController.SendNotifyMessage(string.Format(Message.GetMessage(412) , myGvGPlayer.UserName , Daimyo.getClanName(this.targetGvGPlayer.GvGDaimyoId) , this.targetGvGPlayer.UserName));
			}
			// 拠点リストから押された場合
			else
			{
				// This path runs when Bouryaku is null: no GvGBouryaku record is written, and plus
				// is added to the record whose ObjectId came in through setCyouryakuInfo.
				message.makeMessage(332); // 調略を成功させました
							
				// 拠点の調略累計値を足す
				GvGDataStore.addChouraykuKokudaka(
					this.gvgBouryaku.ObjectId,
					(int)this.plus
				);
			}

			// 表包/取得武将玉の更新(UI)
			GvGController.UpdateHyourouAndBusyoDama(this.myGvGPlayer);

			// 削除
			Destroy(this.gameObject.transform.parent.gameObject);
		}

		/* 謀略(Conf)>追放 がクリックされたら */
		else if (this.name == "Tsuihou")
		{
			// SE再生　決定
			SEController[0].Play();

			// ConfirmCyouryakuを生成
			GvGTsuihouConfirm.Show(
				null
				,myGvGPlayer
				,GvGMenuInfo.getInfo().gvgPlayerList	// 家内、国内のプレイヤーリスト取得
				,Bouryaku
				,gvgBouryaku
				,true
				,visibleFlg
			);
		}
		/* 追放(Conf)上のSlotがクリックされたら */
		else if (this.name == "TsuihouSlot")
		{
			// SE再生　シフト
			SEController[2].Play();

			/* クリック前にクリックされていたSlotのカラーを元に戻す */
			Color originalColor	= new Color(0f, 0f, 0f, 0.5882353f);
			// Same colouring rule as the CyouryakuSlot branch: the clicked slot is black-tinted,
			// all siblings white-tinted.
			Color selectColor = new Color(1f, 1f, 1f, 0.5882353f);

			// クリックしたSlotのみ背景の色を変える
			this.gameObject.GetComponent<Image>().color = originalColor;
			foreach (Transform childTransform in this.content.transform)
			{
				if (childTransform != this.gameObject.transform)
				{
					childTransform.GetComponent<Image>().color = selectColor;
				}
			}
			
			// The Tsuihou slot hands its data to the object named TsuihouConfirm through the same
			// setter the Cyouryaku slot uses.
			GvGMenuBouryaku scriptConfirmTsuihou = GameObject.Find("TsuihouConfirm").GetComponent<GvGMenuBouryaku>();
			scriptConfirmTsuihou.setCyouryakuInfo(
				this.content,
				myGvGPlayer,
				this.targetGvGPlayer,
				this.Bouryaku,
				this.gvgBouryaku
			);
		}
		// 謀略(Conf)>追放 の 決定 がクリックされたら
		else if (this.name == "TsuihouConfirm")
		{
			// SE再生　はい
			SEController[3].Play();
			
			// PlayerListで謀略ボタンから押された場合
			if (Bouryaku != null)
			{
				// 軍狂增減値の代入
				plus = 5f;
				// Fixed amounts replace whatever the fields held: 5 Kunkou gained and 50 Hyourou
				// spent. The record written below stores the actor's DFC as its Score, unlike the
				// Cyouryaku record, which stores plus.
				minus = 50f;

				// そのプレイヤーの数値分表包を減らす
				Hyourou.sub((int)this.minus, true);

				// 自分に軍狂+5をDB登録
				GvGDataStore.addKunkou(
					myGvGPlayer.ObjectId,
					(int)this.plus
				);
				// インスタンスに軍狂+5
				myGvGPlayer.Kunkou = myGvGPlayer.Kunkou + (int)this.plus;
				myGvGPlayer.KunkouAcm = myGvGPlayer.KunkouAcm + (int)this.plus;

				// プレイヤーから追放の履歴(謀略履歴)を残す
				GvGDataStore.InsertBouryakuAsync(
					myGvGPlayer.UserId,							// User_id
					targetGvGPlayer.UserId,						// Target_GvG_User_id
					GvGBouryaku.Type.Tsuihou,
					myGvGPlayer.GvGDaimyoId,
					targetGvGPlayer.GvGDaimyoId,
					myGvGPlayer.DFC								// Score
				);
				// 《結果表示》
				string targetPlayerName = string.Format(message.getMessage(323), this.targetGvGPlayer.UserName);
				// The two chat notifications that follow are sent only when the target belongs to
				// another house; the second is addressed with the target's GvGDaimyoId.
				message.makeMessage(targetPlayerName);
							
				// ヘッダー更新
				UpdateHeader(Bouryaku, myGvGPlayer);

				// 表包/取得武将玉の更新(UI)
				GvGController.UpdateHyourouAndBusyoDama(this.myGvGPlayer);

				// 他家のプレイヤーを追放した場合
				if (myGvGPlayer.GvGDaimyoId != targetGvGPlayer.GvGDaimyoId)
				{
					//グループチャットに送信「○○が△△の×を追放しました」
					ChatController.SendNotifyMessage(string.Format(Message.GetMessage(428) , myGvGPlayer.UserName , Daimyo.getClanName(this.targetGvGPlayer.GvGDaimyoId) , this.targetGvGPlayer.UserName));
					//該当家に送信「×が追放されました」
					ChatController.SendNotifyMessage(string.Format(Message.GetMessage(429) , this.targetGvGPlayer.UserName) , this.targetGvGPlayer.GvGDaimyoId);
				}
			}
			// 追放者リストから押された場合
			else
			{
				// Without a board the button came from the Tsuihou candidate list, so pressing it
				// casts an agreeing vote on the existing record instead of expelling directly;
				// Hyourou and Kunkou are not touched on this path.
				GvGTsuihouConfirm.Vote(
					this.gvgBouryaku,
					myGvGPlayer,
					true
				);
			}
			// 削除
			Destroy(this.gameObject.transform.parent.gameObject);
		}
		// 謀略(Conf)>追放 の 否 がクリックされたら
		else if (this.name == "TsuihouConfirmNo")
		{
			// SE再生　キャンセル
			SEController[4].Play();
							
			// The No button casts a disagreeing vote on the same gvgBouryaku and closes the
			// confirm without changing Hyourou or Kunkou.
			GvGTsuihouConfirm.Vote(
				this.gvgBouryaku,
				myGvGPlayer,
				false
			);

			// 削除
			Destroy(this.gameObject.transform.parent.gameObject);
		}

		/* 謀略>凸>凸結果 のタブがクリックされたら */
		else if (this.name == "CyouhouTab")
		{
			// SE再生　決定
			SEController[0].Play();

			// CyouryakuTab 非表示
			this.EnableBoard.SetActive(true);
			// Showing EnableBoard before the content check means the panel becomes visible even
			// when the list below is already built.
			this.DisableBoard1.SetActive(false);
			this.DisableBoard2.SetActive(false);

			/* GvGPlayerList を生成する */
			// EnableBoardに KuniIconView_div がない場合(更新時に破壊される)
			if (EnableBoard.transform.Find("KuniIconView") == false)
			{
				// KuniIconView_div を生成
				GameObject prefabKuniMapIconView = Instantiate(GameObject.Find("Panel").transform.Find("KuniMap").gameObject);
				// The check above uses UnityEngine.Object's implicit bool, so it is true when Find
				// returns null. KuniMap and KuniIconView under Panel are then cloned into
				// EnableBoard; the icon clone is renamed because Instantiate appends "(Clone)",
				// and the later Find by name here and in getPlayerListForCyouhou would otherwise
				// miss it.
				GameObject prefabKuniIconView = Instantiate(GameObject.Find("Panel").transform.Find("KuniIconView").gameObject);

				prefabKuniMapIconView.transform.SetParent(EnableBoard.transform);
				// Sibling index 3 sets the map clone's draw order among EnableBoard's children;
				// the icon view, parented afterwards, becomes the last child and draws over it.
				prefabKuniMapIconView.transform.SetSiblingIndex(3);
				prefabKuniIconView.transform.SetParent(EnableBoard.transform);
				prefabKuniMapIconView.transform.localScale = new Vector2(0.9f, 0.7f);
				prefabKuniIconView.transform.localScale = new Vector2(0.9f, 0.7f);
				prefabKuniMapIconView.transform.localPosition = new Vector2(0f, 0f);
				prefabKuniIconView.transform.localPosition = new Vector2(0f, 0f);

				// オブジェクト名をコピー元と同じにする
				prefabKuniIconView.name = "KuniIconView";

				// One detail board is created and shared by every kuni icon through its dtlBoard
				// field below.
				string resources = "Prefabs/GvG/Bouryaku/CyouhouDtlBoard";
				GameObject prefabCyouhouDtlBoard = Instantiate(Resources.Load(resources)) as GameObject;
				prefabCyouhouDtlBoard.transform.SetParent(EnableBoard.transform);
				prefabCyouhouDtlBoard.transform.localScale = new Vector2(0.8f, 0.8f);
				prefabCyouhouDtlBoard.transform.localPosition = new Vector2(260, -235);

				// 表示制御
				List<int> gvgDaimyoIdList = new List<int>();
				// Every location found in GvGBouryakuList is tinted with this blue and flagged
				// cyouhouDoneFlg, while gvgDaimyoIdList gathers each distinct target house once.
				Color doneColor = new Color(100f / 255f, 130f / 255f, 255f / 255f, 1);
				foreach (GvGBouryaku gvgBouryaku in this.GvGBouryakuList)
				{
					prefabKuniIconView.transform.Find(gvgBouryaku.Location.ToString()).GetComponent<Image>().color = doneColor;
					prefabKuniIconView.transform.Find(gvgBouryaku.Location.ToString()).GetComponent<GvGMenu>().cyouhouDoneFlg = true;
					if (!gvgDaimyoIdList.Contains(gvgBouryaku.ToGvGDaimyoId))
					{
						gvgDaimyoIdList.Add(gvgBouryaku.ToGvGDaimyoId);
					}
				}

				// Ends up holding the gvgDaimyoId of the last icon that is not own kuni, whose
				// kamon sprite is swapped in; if no such icon exists it stays 0, and it is
				// appended after the loop either way, even when already listed.
				int gvgAntDaimyoId = 0;

				// KuniMapの凸確定にbool型を持たせる
				foreach (Transform childKuni in prefabKuniIconView.transform)
				{
					if (!childKuni.GetComponent<GvGMenu>().gvgMyKuniFlg)
					{
						string resourcesKuniIcon = "Prefabs/Kamon/" + childKuni.GetComponent<GvGMenu>().gvgDaimyoId;
						childKuni.GetComponent<Image>().sprite = Resources.Load(resourcesKuniIcon, typeof(Sprite)) as Sprite;
						gvgAntDaimyoId = childKuni.GetComponent<GvGMenu>().gvgDaimyoId;
					}
					// Every icon, own kuni included, is flagged cyouhouFlg and pointed at the
					// shared detail board.
					childKuni.GetComponent<GvGMenu>().cyouhouFlg = true;
					childKuni.GetComponent<GvGMenu>().dtlBoard = prefabCyouhouDtlBoard;
				}
				// The list passed on holds the houses already targeted plus this one value, and
				// getPlayerListForCyouhou loads players for all of them in one request.
				gvgDaimyoIdList.Add(gvgAntDaimyoId);
				// 攻撃する武将を取得
				this.getPlayerListForCyouhou(gvgDaimyoIdList);
			}
			// ボタンの色更新
			tabButtonColor(this.transform.parent.gameObject, this.name);
		}
		/* 謀略>調略>調略一覧 のタブがクリックされたら */
		else if (this.name == "CyouryakuTab")
		{
			// SE再生　決定
			SEController[0].Play();

			this.EnableBoard.SetActive(true);
			this.DisableBoard1.SetActive(false);
			this.DisableBoard2.SetActive(false);

			// coltentの子オブジェクトの数が0の時のみSubCyouryakuSlotを生成し、掲示板アイコンを表示(重複させない)
			if (this.content.transform.childCount == 0)
			{
				// The wait panel shown here is closed on the empty branch below or inside
				// getPlayerListForCyouryaku's callbacks.
				WaitPanel waitPanel = WaitPanel.Show();

				string resourcesPlayerSlot = "Prefabs/GvG/Bouryaku/SubCyouryakuSlot";
				Daimyo scriptDaimyo = new Daimyo();
				int langId = PreviewLabs.PlayerPrefs.GetInt("langId");
				List<string> tmpUserIdList = new List<string>();
				List<string> userIdList = new List<string>();
				List<int> scoreList = new List<int>();
				// With no records a single text object named "Text" is added, and the Find check
				// keeps a repeated click from adding a second one; no slots are built.
				if (this.GvGBouryakuList.Count == 0)
				{
					if (EnableBoard.transform.Find("Text") == false)
					{
						// 拠点不足生成テキスト
						string resources = "Prefabs/Bakuhu/CyusaiText";
						GameObject prefabText = Instantiate(Resources.Load(resources)) as GameObject;
						prefabText.transform.SetParent(EnableBoard.transform);
						prefabText.transform.localScale = new Vector2(0.2f, 0.2f);
						prefabText.transform.localPosition = new Vector2(0, 0);
						prefabText.GetComponent<Text>().text = Message.GetMessage(361);
						prefabText.name = "Text";
					}
					waitPanel.Close();
				}
				else
				{
					/* 拠点の調略値情報取得 */
					foreach(GvGBouryaku gvgBouryaku in this.GvGBouryakuList)
					{
						// Deduplicates by TargetUserId, keeping the Score of the first record for
						// each user, so userIdList and scoreList stay index-aligned. Example:
						// records for users A, B, A with Scores 3, 5, 7 give [A, B] and [3, 5].
						if (!tmpUserIdList.Contains(gvgBouryaku.TargetUserId))
						{
							tmpUserIdList.Add(gvgBouryaku.TargetUserId);
							userIdList.Add(gvgBouryaku.TargetUserId);
							scoreList.Add(gvgBouryaku.Score);
						}
					}
					// true selects the Cyouryaku layout in getPlayerListForCyouryaku, where the
					// slot texts come from the record matched per player.
					this.getPlayerListForCyouryaku(true, userIdList, scoreList, this.GvGBouryakuList, resourcesPlayerSlot, langId, "SubCyouryakuSlot" , waitPanel);
				}
			}
			// ボタンの色更新
			tabButtonColor(this.transform.parent.gameObject, this.name);
		}
		/* 謀略>追放>投票数 のタブがクリックされたら */
		else if (this.name == "TsuihouTab")
		{
			// SE再生　決定
			SEController[0].Play();

			this.EnableBoard.SetActive(true);
			this.DisableBoard1.SetActive(false);
			this.DisableBoard2.SetActive(false);

			// contentの子オブジェクトの数が0の時のみSubTsuihouSlotを生成し、掲示板アイコンを表示(重複させない)
			if (this.content.transform.childCount == 0)
			{
				// Same flow as the Cyouryaku tab, but with the Tsuihou slot prefab, message 362
				// for the empty case, and false so each slot loads vote totals.
				WaitPanel waitPanel = WaitPanel.Show();

				string resourcesPlayerSlot = "Prefabs/GvG/Bouryaku/SubTsuihouSlot";
				Daimyo scriptDaimyo = new Daimyo();
				int langId = PreviewLabs.PlayerPrefs.GetInt("langId");
				List<string> tmpUserIdList = new List<string>();
				List<string> userIdList = new List<string>();
				List<int> scoreList = new List<int>();
				if (this.GvGBouryakuList.Count == 0)
				{
					if (EnableBoard.transform.Find("Text") == false)
					{
						// 拠点不足生成テキスト
						string resources = "Prefabs/Bakuhu/CyusaiText";
						GameObject prefabText = Instantiate(Resources.Load(resources)) as GameObject;
						prefabText.transform.SetParent(EnableBoard.transform);
						prefabText.transform.localScale = new Vector2(0.2f, 0.2f);
						prefabText.transform.localPosition = new Vector2(0, 0);
						prefabText.GetComponent<Text>().text = Message.GetMessage(362);
						prefabText.name = "Text";
					}
					waitPanel.Close();
				}
				else
				{
					foreach (GvGBouryaku gvgBouryaku in this.GvGBouryakuList)
					{
						if (!tmpUserIdList.Contains(gvgBouryaku.TargetUserId))
						{
							tmpUserIdList.Add(gvgBouryaku.TargetUserId);
							userIdList.Add(gvgBouryaku.TargetUserId);
							scoreList.Add(gvgBouryaku.Score);
						}
					}
					// false makes getPlayerListForCyouryaku issue one vote request per slot, and
					// each of those replies closes this wait panel.
					this.getPlayerListForCyouryaku(false, userIdList, scoreList, this.GvGBouryakuList, resourcesPlayerSlot, langId, "SubTsuihouSlot", waitPanel);
				}
			}
			// ボタンの色更新
			tabButtonColor(this.transform.parent.gameObject, this.name);
		}

		/* 謀略(情報)>Boucyou がクリックされたら */
		else if (this.name == "Boucyou")
		{
			/* 表包の枚数を確認*/
			int hyourouCount = Hyourou.get();
			// At least 10 Hyourou are needed to open the Boucyou confirm; the deduction happens in
			// deleteCyouhou once the record lookup returns without error.
			if (hyourouCount >= 10)
			{
				// SE再生　決定
				SEController[0].Play();

				string resources = "Prefabs/GvG/Bouryaku/BoucyouConfirm";
				GameObject prefabBoucyouConfirm = Instantiate(Resources.Load(resources)) as GameObject;
				prefabBoucyouConfirm.transform.SetParent(GameObject.Find("Panel").transform);
				prefabBoucyouConfirm.transform.localScale = new Vector2(1, 1);
				prefabBoucyouConfirm.transform.localPosition = new Vector2(0, 0);

				// The confirm button gets the player and board because deleteCyouhou refreshes
				// that board's header.
				GvGMenuBouryaku bouryaku = prefabBoucyouConfirm.transform.Find("BoucyouConfirm").GetComponent<GvGMenuBouryaku>();
				bouryaku.myGvGPlayer = myGvGPlayer;
				bouryaku.Bouryaku = Bouryaku;
			}
			else
			{
				// SE再生　キャンセル
				SEController[4].Play();
				Message.HyourouMovieMessage(true);
			}
		}
		/* 謀略(Conf)>Boucyou の 決定 がクリックされたら */
		else if (this.name == "BoucyouConfirm")
		{
			// 自家への凸(陳情)を確認し、削除を試みる
			WaitPanel waitPanel = WaitPanel.Show();
			// deleteCyouhou takes over the wait panel from here and closes it on each of its
			// outcomes.
			this.deleteCyouhou(myGvGPlayer, waitPanel);
		}

		/* 凸結果(詳細)>Slotがクリックされたら */
		else if (this.name == "SubCyouhouSlot")
		{
			// SE再生　オープン
			SEController[2].Play();

			// Slots of this name carry a GvGPlayerList; showPlayerList opens a board only when
			// that list is not empty.
			this.showPlayerList();
		}
		/* 追放投票数(詳細)>Slotがクリックされたら */
		else if (this.name == "SubTsuihouSlot")
		{

			// SE再生　オープン
			SEController[2].Play();

			// The vote board's heading joins the slot's Rank and Name texts with a newline;
			// bosuTotal 0 makes showVote take the share from the votes themselves.
			this.showVote(this.GvGVoteList, this.gvgBouryaku.ToGvGDaimyoId, this.transform.Find("Rank").GetComponent<Text>().text + "\n" + this.transform.Find("Name").GetComponent<Text>().text , 0, Message.GetMessage(466));
		}
	}

	/* Headerを更新するプログラム */
	private void UpdateHeader(GameObject board, GvGPlayer myGvGPlayer)
	{
		// 軍狂
		board.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text
			= myGvGPlayer.Kunkou.ToString();

		// 表包(Localの表包)
		int localHyourou = Hyourou.get();
		// The header Hyourou is shown against a fixed 100.
		board.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>().text
			= localHyourou.ToString() + "/" + "100";

		// 武将玉
		int localBusyoDama = BusyoDama.get();
		board.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text
			= localBusyoDama.ToString();
	}

	/* PlayerListを生成するプログラム */
	/* 謀略>凸(家全体)で呼ばれる */
	private void getMyPlayerList(GvGPlayer gvgMyPlayer, string slotPath, int langId, Daimyo DaimyoScript)
	{
		// Builds one summary slot for the whole house: summed KunkouAcm, summed maximum HP, summed
		// ATK and DFC, and the player count.
		GvGDataStore.getPlayerListAsync(
			gvgMyPlayer.GvGDaimyoId,
			0,
			(e, gvgPlayerList) =>
			{
				if (e != null)
				{
					Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
					Message.MakeMessage(335); // サーバとの通信に失敗しました。
				}
				else
				{

					/** 家全体のスロット作成 **/
					int totalKunkou = gvgPlayerList.Sum(record => record.KunkouAcm);
					// HP is taken from getPlayerMaxHp per record rather than from the HP field, so
					// the slot shows maximum values.
					int totalHp = 0;

					foreach (GvGPlayer record in gvgPlayerList)
					{
						totalHp += GvGDataStore.getPlayerMaxHp(record);
					}
					int totalAtk = gvgPlayerList.Sum(record => record.ATK);
					int totalDfc = gvgPlayerList.Sum(record => record.DFC);

					// Slot作成
					GameObject prefabPlayerList = Instantiate(Resources.Load(slotPath)) as GameObject;

					// content can be destroyed before the reply arrives, and Unity's overloaded
					// null check then fails, so the slot is left unfilled.
					if (prefabPlayerList != null && content != null)
					{
						prefabPlayerList.name = "SubCyouhouSlot";
						prefabPlayerList.transform.SetParent(content.transform);
						prefabPlayerList.transform.localScale = new Vector2(1f, 1f);

						string resourceKamon = "Prefabs/Kamon/MyDaimyoKamon/" + gvgMyPlayer.GvGDaimyoId.ToString();
						prefabPlayerList.GetComponent<Image>().sprite = Resources.Load(resourceKamon, typeof(Sprite)) as Sprite;
						prefabPlayerList.transform.Find("DaimyoName").GetComponent<Text>().text = DaimyoScript.getClanName(gvgMyPlayer.GvGDaimyoId, langId) + "家";
						prefabPlayerList.transform.Find("KunkouValue").GetComponent<Text>().text = totalKunkou.ToString();
						prefabPlayerList.transform.Find("BusyoNoValue").GetComponent<Text>().text = gvgPlayerList.Count.ToString();
						prefabPlayerList.transform.Find("HpValue").GetComponent<Text>().text = totalHp.ToString();
						prefabPlayerList.transform.Find("AtkDfcValue").GetComponent<Text>().text = totalAtk.ToString();

						// 〇/〇 の計測
						int sumKuni = 0;
						// Counts entries of GvGKuniList owned by this house; the same count is
						// written on both sides of the slash.
						foreach (GvGKuni gvgKuni in GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().GvGKuniList)
						{
							if (gvgKuni.gvgDaimyoId == gvgMyPlayer.GvGDaimyoId)
							{
								sumKuni++;
							}
						}

						prefabPlayerList.transform.Find("KuniValue").GetComponent<Text>().text = sumKuni.ToString() + "/" + sumKuni.ToString();

						// 子要素の GvGPlayerList[] に家内プレイヤーリスト格納
						prefabPlayerList.GetComponent<GvGMenuBouryaku>().GvGPlayerList = gvgPlayerList;
					}
				}
			});
	}
	/* 対象国の大名家武将リスト取得 */
	private void getPlayerListForCyouhou(List<int> daimyoList)
	{
		// Loads players of every house in daimyoList in one request and spreads them over the kuni
		// icons by Location.
		GvGDataStore.getPlayerListAsyncDaimyoList(
			daimyoList,
			(e, gvgPlayerList) =>
			{
				if (e != null)
				{
					Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
					Message.MakeMessage(335); // サーバとの通信に失敗しました。
				}
				else
				{
					// The object named Cyouhou is looked up again when the reply arrives, so the
					// icons filled are those under its KuniIconView at that moment.
					foreach (Transform chld in GameObject.Find("Cyouhou").transform.Find("KuniIconView"))
					{
						if (chld.GetComponent<GvGMenu>().cyouhouDoneFlg || chld.GetComponent<GvGMenu>().gvgMyKuniFlg)
						{
							// Only icons already done or own kuni receive players; each icon is
							// named by its location id, which is why Location is compared as a
							// string. AddRange appends, so a repeated call adds the same players
							// again.
							chld.GetComponent<GvGMenu>().gvgPlayerList.AddRange(gvgPlayerList.Where(x => x.Location.ToString() == chld.name));
						}
					}
				}
			});
	}

	/* 調略、追放の際離国一覧の取得 */
	private void getPlayerListForCyouryaku(bool cyouryakuFlg, List<string> userIdList, List<int> scoreList, List<GvGBouryaku> gvgBouryakuList, string slotPath, int langId, string slotName , WaitPanel waitPanel)
	{
		// Builds one slot per distinct player returned for userIdList; cyouryakuFlg chooses
		// between filling stats directly and an extra vote request per slot.
		GvGDataStore.getGvGPlayerListAsyncFromUserId(
			userIdList,
			(e, gvgPlayerList) =>
			{
				if (e != null)
				{
					Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
					// On error only the wait panel is closed; no message is shown here, unlike the
					// other loaders.
					waitPanel.Close();
				}
				else
				{
					GvGRank scriptRank = new GvGRank();
					Daimyo scriptDaimyo = new Daimyo();

					// Guards against the same UserId appearing twice in the reply, so each player
					// gets a single slot.
					List<string> tmpUserIdList = new List<string>();
					// 対象のプレイヤーが1人もいなければスロットは作られないので、ここで閉じる
					if (gvgPlayerList.Count == 0)
					{
						// An empty reply creates no slot, and the slot code is where the panel is
						// otherwise closed, so it must be closed here.
						waitPanel.Close();
					}
					foreach (GvGPlayer targetGvGPlayer in gvgPlayerList)
					{
						if (!tmpUserIdList.Contains(targetGvGPlayer.UserId))
						{
							tmpUserIdList.Add(targetGvGPlayer.UserId);
	
							// Slot作成
							GameObject slot = Instantiate(Resources.Load(slotPath)) as GameObject;
							// OnClick dispatches on the GameObject name, so a click on this slot
							// runs the branch matching slotName, if there is one.
							slot.name = slotName;
							slot.transform.SetParent(content.transform);
							slot.transform.localScale = new Vector2(1f, 1f);

							string resourcesKamon = "Prefabs/Kamon/MyDaimyoKamon/" + targetGvGPlayer.GvGDaimyoId.ToString();
							slot.GetComponent<Image>().sprite = Resources.Load(resourcesKamon, typeof(Sprite)) as Sprite;

							string resourcesBusyo = "Prefabs/Player/Sprite/unit" + targetGvGPlayer.GvGBusyoId.ToString();
							slot.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(resourcesBusyo, typeof(Sprite)) as Sprite;

							slot.transform.Find("Name").GetComponent<Text>().text = targetGvGPlayer.UserName;
							// Rank text combines the clan name, the house suffix and the rank name
							// looked up from RankId.
							slot.transform.Find("Rank").GetComponent<Text>().text = Daimyo.getClanName(targetGvGPlayer.GvGDaimyoId) + "家" + scriptRank.getRank(targetGvGPlayer.RankId);

							// 調略(情報)
							if (cyouryakuFlg)
							{
								// With several matching records the loop keeps the last one, so
								// the slot refers to the final Chouryaku record for that target in
								// gvgBouryakuList order.
								foreach (GvGBouryaku gvgBouryaku in gvgBouryakuList.Where(x => x.BouryakuId == GvGBouryaku.Type.Chouryaku && x.TargetUserId == targetGvGPlayer.UserId))
								{
									// slotから検索した値をbouryakuスクリプトに入れる
									slot.GetComponent<GvGMenuBouryaku>().gvgBouryaku = gvgBouryaku;
								}
								// KunkouValue shows the record's Score and the player's KunkouAcm
								// joined by a plus sign, e.g. "12+340"; the two are not added.
								slot.transform.Find("KunkouValue").GetComponent<Text>().text = slot.GetComponent<GvGMenuBouryaku>().gvgBouryaku.Score.ToString() + "+" + targetGvGPlayer.KunkouAcm.ToString();
								slot.transform.Find("BetrayValue").GetComponent<Text>().text = targetGvGPlayer.Betray.ToString();
								slot.transform.Find("HpValue").GetComponent<Text>().text = GvGDataStore.getPlayerMaxHp(targetGvGPlayer).ToString();
								slot.transform.Find("AtkValue").GetComponent<Text>().text = targetGvGPlayer.ATK.ToString();
								slot.transform.Find("DfcValue").GetComponent<Text>().text = targetGvGPlayer.DFC.ToString();
								waitPanel.Close();
							}
							// 追放
							else
							{
								foreach (GvGBouryaku gvgBouryaku in gvgBouryakuList.Where(x => x.BouryakuId == GvGBouryaku.Type.Tsuihou && x.TargetUserId == targetGvGPlayer.UserId))
								{
									slot.GetComponent<GvGMenuBouryaku>().gvgBouryaku = gvgBouryaku;
								}

								// A second request per slot fetches the Tsuihou votes for that
								// record's ObjectId; its reply can arrive after the slot was
								// destroyed, which the slot != null checks detect through Unity's
								// overloaded equality.
								GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Tsuihou, slot.GetComponent<GvGMenuBouryaku>().gvgBouryaku.ObjectId,
									(eGvGVote, gvgVoteList) =>
									{
										if (eGvGVote != null)
										{
											Message.MakeMessage(335); // サーバとの通信に失敗しました。
											waitPanel.Close();
										}
										else
										{
											// With no votes the slot shows zeros but still stores
											// the empty list, so a later click on it reaches the
											// empty case of showVote.
											if (gvgVoteList.Count == 0)
											{
												if (slot != null)
												{
													//投票数がない場合
													slot.transform.Find("AgreeValue").GetComponent<Text>().text = "0%";
													slot.transform.Find("AgreeKunkouValue").GetComponent<Text>().text = "0/0";
													slot.transform.Find("AgreeSlider").GetComponent<Slider>().value = 0;
													slot.GetComponent<GvGMenuBouryaku>().GvGVoteList = gvgVoteList;
												}
											}
											else
											{
												//投票数の取得
												float valueAgree = 0;
												float valueDisagree = 0;
												// Votes are weighted by Kokudaka, not counted.
												// Example: 300 agreeing and 100 disagreeing give 75
												// percent and "300/400".
												foreach (GvGVote gvgVote in gvgVoteList)
												{
													if (gvgVote.IsAgree) { valueAgree += gvgVote.Kokudaka; }
													else { valueDisagree += gvgVote.Kokudaka; }
												}
												//パーセンテージの取得
												float agreePercentage = 0;
												// The guard avoids 0/0 when every vote has Kokudaka
												// 0; the share then stays 0.
												if (valueAgree != 0 || valueDisagree != 0)
												{
													agreePercentage = valueAgree / (valueAgree + valueDisagree) * 100;
												}

												//スロットの更新
												if (slot != null)
												{
													// The text is rounded up while the slider receives
													// the unrounded 0..100 value.
													slot.transform.Find("AgreeValue").GetComponent<Text>().text = Mathf.CeilToInt(agreePercentage).ToString() + "%";
													slot.transform.Find("AgreeKunkouValue").GetComponent<Text>().text = valueAgree.ToString() + "/" + (valueAgree + valueDisagree).ToString();
													slot.transform.Find("AgreeSlider").GetComponent<Slider>().value = agreePercentage;
													slot.GetComponent<GvGMenuBouryaku>().GvGVoteList = gvgVoteList;
												}
											}
											// Every slot's vote reply closes the panel, so it
											// disappears with whichever reply arrives first.
											if(waitPanel != null)
											{
												waitPanel.Close();
											}
										}
								});
								// These stats are written right away, without waiting for the vote
								// reply.
								if (slot != null)
								{
									// HP・ATK・DFCの表示
									slot.transform.Find("HpValue").GetComponent<Text>().text = GvGDataStore.getPlayerMaxHp(targetGvGPlayer).ToString();
									slot.transform.Find("AtkValue").GetComponent<Text>().text = targetGvGPlayer.ATK.ToString();
									slot.transform.Find("DfcValue").GetComponent<Text>().text = targetGvGPlayer.DFC.ToString();
								}
							}
						}
					}
				}
			});
	}

	/* タブボタンの色を更新するプログラム */
	public static void tabButtonColor(GameObject UpperView, string pushButtonName)
	{
		// The pressed tab gets the dark colour with near-white text; every other tab gets white
		// with yellow text.
		Color activeTabColor = new Color(118.0f / 255.0f, 103.0f / 255.0f, 16.0f / 255.0f, 1);
		Color selectedTextColor = new Color(219.0f / 255.0f, 219.0f / 255.0f, 212.0f / 255.0f, 200.0f / 255.0f);
		Color inactiveTabColor = new Color(1f, 1f, 1f, 1);
		Color tapTextColor = new Color(1f, 1f, 0f, 200.0f / 255.0f);
		foreach (Transform tab in UpperView.transform)
		{
			// Matching is by name among UpperView's direct children, and each child is expected to
			// have an Image and a child named Text.
			if (tab.name == pushButtonName)
			{
				tab.GetComponent<Image>().color = activeTabColor;
				tab.transform.Find("Text").GetComponent<Text>().color = selectedTextColor;
			}
			else
			{
				tab.GetComponent<Image>().color = inactiveTabColor;
				tab.transform.Find("Text").GetComponent<Text>().color = tapTextColor;
			}
		}
	}

	// 調略データのセッター
	public void setCyouryakuInfo(GameObject content, GvGPlayer player, GvGPlayer enemy, GameObject bouryaku, GvGBouryaku gvgBouryaku)
	{
		// Fills the fields a confirm button reads; the slot branches call it on the confirm found
		// by name, passing the slot's content, target and record.
		this.content = content;
		this.myGvGPlayer = player;
		this.targetGvGPlayer = enemy;
		this.Bouryaku = bouryaku;
		this.gvgBouryaku = gvgBouryaku;
	}

	// 自家への「陳情」(凸)を検索し、ランダムに1件の削除を試みるプログラム
	private void deleteCyouhou(GvGPlayer myGvGPlayer, WaitPanel waitPanel)
	{
		// Requests Chouhou records aimed at the player's house; the callback spends 10 Hyourou on
		// every reply without an error, even when the list is empty.
		GvGDataStore.getInstance().getMyGvGBouryakuList(
			"",
			myGvGPlayer.GvGDaimyoId,
			0,
			"Chouhou",
			0,
			(e, gvgCyouryakuList) =>
			{
				// データの有無(0件だった際でもnullで返らない)
				if(e != null)
				{
					Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
					waitPanel.Close();
				}
				else 
				{
					/* SE取得 */
					AudioSource[] SEController = GameObject.Find("SEController").GetComponents<AudioSource>();
					
					/* 表包で行動 */
					int hyourouCount = Hyourou.get();			// NCMB反映なしの表包検索
					hyourouCount -= 10;							// 表包の控除
					Hyourou.set(hyourouCount, true);			// ローカルおよびNCMBを更新
					// Flush follows the set so the deduction is stored before any outcome is
					// decided.
					PreviewLabs.PlayerPrefs.Flush(false);					// 強要 保存
					
					Message msg = new Message();
				
					
					/* 凸の対象家選然判定 */
					// gvgCyouryakuListが0件ならば、対象家はない。
					if(gvgCyouryakuList.Count != 0)
					{
						// リストの配列数を上限として、ランダムに1件を選出。
						int randomNum = UnityEngine.Random.Range(0, gvgCyouryakuList.Count);
						// 自分のDFC値を選出された陳情のScoreで割って、成功率を導き出す。
						GvGBouryaku gvgBouryaku = gvgCyouryakuList[randomNum];		// ランダム選出された
						// The chance is DFC over the chosen record's Score, in percent, clamped to
						// 5..80. Example: DFC 40 against Score 100 gives 40; DFC 120 against Score
						// 100 gives 120, clamped to 80.
						this.successRatio
							= (float)myGvGPlayer.DFC / (float)gvgBouryaku.Score;
						this.successRatio *= 100;

						// 100のなかから、0～100のランダム値を算出
						float probability = UnityEngine.Random.value;
						// The roll is drawn before the clamp but compared after it, so the clamped
						// value decides the outcome.
						probability *= 100f;
						
						// 成功率が5％以下0-5は5にする
						if (successRatio < 5)
						{
							successRatio = 5;
						}
						// 成功率が80％以上80-100は80にする
						if (successRatio > 80)
						{
							successRatio = 80;
						}

						// 陳情成功判定
						if(probability <= successRatio)
						{
							// SE再生　はい
							SEController[3].Play();

							// 自分に軍狂+1をDB登録
							GvGDataStore.addKunkou(
								myGvGPlayer.ObjectId,
								1
							);
							// インスタンスに軍狂+1
							myGvGPlayer.Kunkou = myGvGPlayer.Kunkou + 1;
							// Kunkou is added before the record is deleted, so the reward stays
							// even when the deletion below reports an error.
							myGvGPlayer.KunkouAcm = myGvGPlayer.KunkouAcm + 1;
							
							// ヘッダー更新
							this.UpdateHeader(Bouryaku, myGvGPlayer);

							// 表包
							GvGController.UpdateHyourouAndBusyoDama(myGvGPlayer);

							// 陳情を国の DBから削除
							GvGDataStore.deleteBouryakuRecordAsync(
								gvgBouryaku,
								exception => {
									// On a failed delete the panel is closed and the confirm board
									// stays open; the header was already refreshed above.
									if (exception != null)
									{
										Message.MakeMessage(335); // サーバとの通信に失敗しました。
										waitPanel.Close();
										return;
									}
									// 《結果表示》
									Daimyo scriptDaimyo = new Daimyo();
									int langId = PreviewLabs.PlayerPrefs.GetInt("langId");
									// Message 351 is filled with the clan name of the house that
									// sent the removed record.
									msg.makeMessage(string.Format(msg.getMessage(351), scriptDaimyo.getClanName(gvgBouryaku.FromGvGDaimyoId, langId)));
									waitPanel.Close();
									
									// 削除
									Destroy(gameObject.transform.parent.gameObject);
									
									// ヘッダーの更新
									this.UpdateHeader(Bouryaku, myGvGPlayer);

									// 表包のUIを更新
									GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourouCount.ToString();

									// 陳情を防いだことを知らせる
									ChatController.SendNotifyMessage(string.Format(Message.GetMessage(411), myGvGPlayer.UserName));

									// 陳情を行った家に防衛されたことを知らせる
									ChatController.SendNotifyMessage(string.Format(Message.GetMessage(427), Daimyo.getClanName(gvgBouryaku.ToGvGDaimyoId)), gvgBouryaku.FromGvGDaimyoId);
								}
							);
						}
						else
						{
							// SE再生　キャンセル
							SEController[4].Play();

							// 《結果表示》
							msg.makeMessage(msg.getMessage(350));		// 陳情に失敗しました
							// On a lost roll the 10 Hyourou stay spent and the record stays in
							// place.
							waitPanel.Close();

							// 削除
							Destroy(gameObject.transform.parent.gameObject);
							
							// ヘッダーの更新
							this.UpdateHeader(Bouryaku, myGvGPlayer);
							
							// Hyourouはローカル値のためそのまま返る
							GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourouCount.ToString();

						}
					}
					else
					{
						// SE再生　キャンセル
						SEController[4].Play();

						// 《結果表示》
						msg.makeMessage(msg.getMessage(349));		// 陳情に失敗しました。調略可能な拠点がありません。
						// With no records to remove the 10 Hyourou are still spent.
						waitPanel.Close();

						// 削除
						Destroy(gameObject.transform.parent.gameObject);
							
						// ヘッダーの更新
						this.UpdateHeader(Bouryaku, myGvGPlayer);
								
						// The header Hyourou text is set from the local count after the deduction.
						GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourouCount.ToString();

					}
				}
			});
	}

	/* 追放・調略拠点リストを表示するプログラム */
	public void showKuniList()
	{
		// Opens a PlayerList board with one row per entry of locationList, each summing the
		// players of GvGPlayerList stationed at that location.
		GameObject objPanel = GameObject.Find("Panel").gameObject;

		//TouchBack.prefabをGameObject.Findで該当箇所にセットする
		string resourcesTouchBack = "Prefabs/Common/TouchBackForOne";
		GameObject touchBack = Instantiate(Resources.Load(resourcesTouchBack)) as GameObject;
		touchBack.transform.SetParent(objPanel.transform);
		touchBack.transform.localScale = new Vector2(1f, 1f);
		touchBack.transform.localPosition = new Vector2(0, 0);

		string resources = "Prefabs/GvG/Common/PlayerList";
		GameObject boardCyouryakuConf = Instantiate(Resources.Load(resources)) as GameObject;
		boardCyouryakuConf.transform.SetParent(objPanel.transform);
		boardCyouryakuConf.transform.localScale = new Vector2(1, 1.3f);
		boardCyouryakuConf.transform.localPosition = new Vector2(0, 0);

		// The board and its touch-back overlay are cross-linked, each given the other as its
		// CloseOneBoard.deleteObj.
		boardCyouryakuConf.GetComponent<CloseOneBoard>().deleteObj = touchBack;
		touchBack.GetComponent<CloseOneBoard>().deleteObj = boardCyouryakuConf;
		// Title and QA are removed, and the kamon and name are copied from this slot's own Image
		// and DaimyoName text.
		Destroy(boardCyouryakuConf.transform.Find("Title").gameObject);
		Destroy(boardCyouryakuConf.transform.Find("QA").gameObject);

		// 大名情報
		boardCyouryakuConf.transform.Find("Kamon").GetComponent<Image>().sprite = GetComponent<Image>().sprite;
		boardCyouryakuConf.transform.Find("DaimyoName").GetComponent<Text>().text = transform.Find("DaimyoName").GetComponent<Text>().text;

		// Slotを生成
		string resourcesPlayerSlot = "Prefabs/GvG/Bouryaku/SubCyouhouSlotKuni";
		GameObject content = boardCyouryakuConf.transform.Find("ScrollView").transform.Find("Content").gameObject;
		GvGRank scriptRank = new GvGRank();
		int langId = PreviewLabs.PlayerPrefs.GetInt("langId");

		// Sums restart at zero for each location, so a location with no matching player still gets
		// a row of zeros.
		foreach (int locationKuni in this.locationList)
		{
			int totalKunkou = 0;
			int totalHp = 0;
			int totalAtk = 0;
			int totalDfc = 0;
			int totalBusyo = 0;
			foreach (GvGPlayer gvgPlayer in this.GvGPlayerList)
			{
				// Unlike getMyPlayerList, HP here is the stored HP field rather than
				// getPlayerMaxHp.
				if (gvgPlayer.Location == locationKuni){
					totalKunkou += gvgPlayer.KunkouAcm;
					totalHp += gvgPlayer.HP;
					totalAtk += gvgPlayer.ATK;
					totalDfc += gvgPlayer.DFC;
					totalBusyo++;
				}
			}

			// SubCyouhouSlotKuni作成
			GameObject prefabPlayerList = Instantiate(Resources.Load(resourcesPlayerSlot)) as GameObject;
			// Named SubCyouhouSlot so a click on a location row runs showPlayerList on the full
			// GvGPlayerList, which every row shares, not on that location's players alone.
			prefabPlayerList.name = "SubCyouhouSlot";
			prefabPlayerList.transform.SetParent(content.transform);
			prefabPlayerList.transform.localScale = new Vector2(1f, 1f);

			string resourceKamon = "Prefabs/Kamon/MyDaimyoKamon/" + this.daimyoId.ToString();
			prefabPlayerList.GetComponent<Image>().sprite = Resources.Load(resourceKamon, typeof(Sprite)) as Sprite;
			prefabPlayerList.transform.Find("KuniName").GetComponent<Text>().text = KuniInfo.GetKuniName(locationKuni);
			prefabPlayerList.transform.Find("KunkouValue").GetComponent<Text>().text = totalKunkou.ToString();
			prefabPlayerList.transform.Find("BusyoNoValue").GetComponent<Text>().text = totalBusyo.ToString();
			prefabPlayerList.transform.Find("HpValue").GetComponent<Text>().text = totalHp.ToString();
			prefabPlayerList.transform.Find("AtkValue").GetComponent<Text>().text = totalAtk.ToString();
			prefabPlayerList.transform.Find("DfcValue").GetComponent<Text>().text = totalDfc.ToString();

			// 子要素の GvGPlayerList[] に家内プレイヤーリスト格納
			prefabPlayerList.GetComponent<GvGMenuBouryaku>().GvGPlayerList = this.GvGPlayerList;
		}
	}

	/* 調略・防衛プレイヤー一覧を表示するプログラム */
	public void showPlayerList()
	{
		// An empty GvGPlayerList opens nothing and shows no message.
		if (this.GvGPlayerList.Count != 0)
		{
			GameObject objPanel = GameObject.Find("Panel").gameObject;

			//TouchBack.prefabをGameObject.Findで該当箇所にセットする
			string resourcesTouchBack = "Prefabs/Common/TouchBackForOne";
			GameObject touchBack = Instantiate(Resources.Load(resourcesTouchBack)) as GameObject;
			touchBack.transform.SetParent(objPanel.transform);
			touchBack.transform.localScale = new Vector2(1f, 1f);
			touchBack.transform.localPosition = new Vector2(0, 0);

			string resources = "Prefabs/GvG/Common/PlayerList";
			GameObject boardCyouryakuConf = Instantiate(Resources.Load(resources)) as GameObject;
			boardCyouryakuConf.transform.SetParent(objPanel.transform);
			boardCyouryakuConf.transform.localScale = new Vector2(1, 1.3f);
			boardCyouryakuConf.transform.localPosition = new Vector2(0, 0);

			boardCyouryakuConf.GetComponent<CloseOneBoard>().deleteObj = touchBack;
			touchBack.GetComponent<CloseOneBoard>().deleteObj = boardCyouryakuConf;
			Destroy(boardCyouryakuConf.transform.Find("Title").gameObject);
			Destroy(boardCyouryakuConf.transform.Find("QA").gameObject);

			// 大名情報
			boardCyouryakuConf.transform.Find("Kamon").GetComponent<Image>().sprite = GetComponent<Image>().sprite;
			// The name comes from this.daimyoId, not from the houses of the listed players.
			boardCyouryakuConf.transform.Find("DaimyoName").GetComponent<Text>().text = Daimyo.getClanName(this.daimyoId) + "家";

			// 軍狂累計値の高い順にSortをかける(降順)
			this.GvGPlayerList.Sort((x, y) => y.KunkouAcm.CompareTo(x.KunkouAcm));

			// Slotを生成
			string resourcesPlayerSlot = "Prefabs/GvG/Common/PlayerSlot";
			// Slots follow the descending sort just above, which reorders the list object itself
			// and so every holder of that reference. Example: KunkouAcm 10, 50, 30 become 50, 30,
			// 10.
			GameObject content = boardCyouryakuConf.transform.Find("ScrollView").transform.Find("Content").gameObject;
			GvGRank scriptRank = new GvGRank();
			foreach (GvGPlayer gvgPlayer in this.GvGPlayerList)
			{
				// プレイヤーSlotをひとつずつ生成
				GameObject prefabPlayerList = Instantiate(Resources.Load(resourcesPlayerSlot)) as GameObject;
				prefabPlayerList.transform.SetParent(content.transform);
				prefabPlayerList.transform.localScale = new Vector2(1f, 1f);
				prefabPlayerList.transform.localPosition = new Vector2(0, 0);

				// 家紋
				string resourceKamon = "Prefabs/Kamon/MyDaimyoKamon/" + gvgPlayer.GvGDaimyoId.ToString();
				prefabPlayerList.GetComponent<Image>().sprite = Resources.Load(resourceKamon, typeof(Sprite)) as Sprite;
				// 対象武将
				string resourcesBusyo = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId.ToString();
				prefabPlayerList.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(resourcesBusyo, typeof(Sprite)) as Sprite;

				prefabPlayerList.transform.Find("Name").GetComponent<Text>().text = gvgPlayer.UserName;
				prefabPlayerList.transform.Find("Rank").GetComponent<Text>().text = scriptRank.getRank(gvgPlayer.RankId);
				prefabPlayerList.transform.Find("KunkouValue").GetComponent<Text>().text = gvgPlayer.KunkouAcm.ToString();
				prefabPlayerList.transform.Find("HpValue").GetComponent<Text>().text = gvgPlayer.HP.ToString();
				prefabPlayerList.transform.Find("AtkValue").GetComponent<Text>().text = gvgPlayer.ATK.ToString();
				prefabPlayerList.transform.Find("DfcValue").GetComponent<Text>().text = gvgPlayer.DFC.ToString();
				prefabPlayerList.transform.Find("SpdValue").GetComponent<Text>().text = gvgPlayer.SPD.ToString();
				// CPUの場合に[CP]
				if (gvgPlayer.IsCPU == false)
				{
					// The IsCPU marker is hidden for human players and left as in the prefab for
					// CPU players.
					prefabPlayerList.transform.Find("IsCPU").gameObject.SetActive(false);
				}
			}
		}
	}

	/* 追放候補の武将の賛否(詳細)プレイヤー一覧を表示するプログラム */
	public void showVote(List<GvGVote> gvgVoteList, int gvgDaimyoId, string textOnBoard, int bosuTotal, string title)
	{
		// An empty list shows message 402 and opens no board.
		if (gvgVoteList.Count == 0)
		{
			Message.MakeMessage(402);
		}
		else
		{
			GameObject objPanel = GameObject.Find("Panel").gameObject;

			//TouchBack.prefabをGameObject.Findで該当箇所にセットする
			string resourcesTouchBack = "Prefabs/Common/TouchBackForOne";
			GameObject touchBack = Instantiate(Resources.Load(resourcesTouchBack)) as GameObject;
			touchBack.transform.SetParent(objPanel.transform);
			touchBack.transform.localScale = new Vector2(1f, 1f);
			touchBack.transform.localPosition = new Vector2(0, 0);

			string resources = "Prefabs/GvG/Common/PlayerList";
			GameObject boardCyouryakuConf = Instantiate(Resources.Load(resources)) as GameObject;
			boardCyouryakuConf.transform.SetParent(objPanel.transform);
			boardCyouryakuConf.transform.localScale = new Vector2(1, 1.3f);
			boardCyouryakuConf.transform.localPosition = new Vector2(0, 0);

			boardCyouryakuConf.GetComponent<CloseOneBoard>().deleteObj = touchBack;
			touchBack.GetComponent<CloseOneBoard>().deleteObj = boardCyouryakuConf;
			boardCyouryakuConf.transform.Find("Title").GetComponent<Text>().text = title;

			// 大名情報
			string resourcesKamon = "Prefabs/Kamon/MyDaimyoKamon/" + gvgDaimyoId.ToString();
			boardCyouryakuConf.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(resourcesKamon, typeof(Sprite)) as Sprite;
			boardCyouryakuConf.transform.Find("DaimyoName").GetComponent<Text>().text = textOnBoard;

			// Slotを生成
			string resourcesPlayerSlot = "Prefabs/GvG/Common/PlayerSlotTsuihou";
			GameObject content = boardCyouryakuConf.transform.Find("ScrollView").transform.Find("Content").gameObject;
			GvGRank scriptRank = new GvGRank();
			float totalAgree = 0;
			float totalDisagree = 0;
			foreach (GvGVote gvgVote in gvgVoteList)
			{
				// 投票Slotを生成
				GameObject prefabPlayerList = Instantiate(Resources.Load(resourcesPlayerSlot)) as GameObject;
				prefabPlayerList.transform.SetParent(content.transform);
				prefabPlayerList.transform.localScale = new Vector2(1f, 1f);
				prefabPlayerList.transform.localPosition = new Vector2(0, 0);

				// 家紋
				string resourceKamon = "Prefabs/Kamon/MyDaimyoKamon/" + gvgVote.GvGDaimyoId.ToString();
				prefabPlayerList.GetComponent<Image>().sprite = Resources.Load(resourceKamon, typeof(Sprite)) as Sprite;
				// 対象武将
				string resourcesBusyo = "Prefabs/Player/Sprite/unit" + gvgVote.GvGBusyoId.ToString();
				prefabPlayerList.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(resourcesBusyo, typeof(Sprite)) as Sprite;

				prefabPlayerList.transform.Find("Name").GetComponent<Text>().text = gvgVote.UserName;
				// The rank is derived from the vote's Kokudaka through getRankId, while
				// KunkouValue shows the Kokudaka itself.
				prefabPlayerList.transform.Find("Rank").GetComponent<Text>().text = scriptRank.getRank(scriptRank.getRankId(gvgVote.Kokudaka));
				prefabPlayerList.transform.Find("KunkouValue").GetComponent<Text>().text = gvgVote.Kokudaka.ToString();

				// IsAgreeが真なら賛成のSlot、それ以外は反対のSlot
				if (gvgVote.IsAgree)
				{
					// Each vote slot keeps only its Agree or Disagree marker and adds its Kokudaka
					// to the matching total.
					prefabPlayerList.transform.Find("Disagree").gameObject.SetActive(false);
					totalAgree += gvgVote.Kokudaka;
				}
				else
				{
					prefabPlayerList.transform.Find("Agree").gameObject.SetActive(false);
					totalDisagree += gvgVote.Kokudaka;
				}
			}


			// 賛否生成テキスト
			string resources2 = "Prefabs/GvG/Gaikou/Agree";
			GameObject prefabText = Instantiate(Resources.Load(resources2)) as GameObject;
			prefabText.transform.SetParent(boardCyouryakuConf.transform);
			prefabText.transform.localScale = new Vector2(1f, 1f);
			// The summary is placed 280 units above the board's centre.
			prefabText.transform.localPosition = new Vector2(0, 280);

			float agreePercentage = 0;

			// The guard stops 0/0 when both totals are 0; the text then reads 0%.
			if (totalAgree != 0 || totalDisagree != 0)
			{
				if (bosuTotal != 0)
				{
					// A non-zero bosuTotal becomes the denominator. Example: 300 agreeing with
					// bosuTotal 1000 gives 30 percent and "300/1000"; with bosuTotal 0 and 100
					// disagreeing it gives 75 percent and "300/400".
					agreePercentage = totalAgree / (bosuTotal) * 100;
				}
				else
				{
					agreePercentage = totalAgree / (totalAgree + totalDisagree) * 100;
				}
			}
			prefabText.transform.Find("AgreeValue").GetComponent<Text>().text = Mathf.CeilToInt(agreePercentage).ToString() + "%";

			if(bosuTotal != 0)
			{
				prefabText.transform.Find("AgreeKunkouValue").GetComponent<Text>().text = totalAgree.ToString() + "/" + bosuTotal.ToString();
			}
			else
			{
				prefabText.transform.Find("AgreeKunkouValue").GetComponent<Text>().text = totalAgree.ToString() + "/" + (totalAgree + totalDisagree).ToString();
			}
			prefabText.transform.Find("AgreeSlider").GetComponent<Slider>().value = agreePercentage;
		}
	}
}
