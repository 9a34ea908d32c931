/*
 * Starts a battle. OnClick settles the province, the defending daimyo and any alliance, then
 * doAttack pays the provisions, marks the player as attacker or defender and chains three server
 * reads: players, then the castle, then its forts. After that it loads the gvgKassen scene. The
 * static flags are shared by every instance, and any failure in the chain goes through cancel,
 * which refunds the provisions and clears both flags. LoadShiroInfo is also called with
 * isLoadScene false to start the next battle in place.
 */
using System.Collections.Generic;
using NCMB;
using UnityEngine;

/// <summary>
/// 合戦ボタン (一覧の合戦ボタン、国アイコンの合戦アニメ、国メニューの出陣)
/// 兵糧を使って合戦地の城・砦と参戦者を読み込み、gvgKassen へ移動する
/// </summary>
public class GvGAttackButton : MonoBehaviour
{
	public const int USE_HYOUROU = 10; // 出陣に使う兵糧

	public GameObject btn; // 国アイコンの合戦アニメから一覧のボタンへ
	public int kuniId;
	private int daimyoId;
	private int playerNum;
	private int playerDaimyoId;

	/// <summary>
	/// Static so that cancel, itself static, knows whether this departure paid and needs a refund;
	/// cleared by clearUseHyourouFlag.
	/// </summary>
	private static bool isUseHyourou = false; // 出陣で兵糧を使った
	/// <summary>
	/// Set once a departure begins; while it is true doAttack returns at once, so repeated taps
	/// cannot pay twice.
	/// </summary>
	private static bool isMovingToKassen = false;
	private static WaitPanel waitPanel;

	public static bool IsMovingToKassen {
		get { return isMovingToKassen; }
	}

	public static void clearUseHyourouFlag() {
		isUseHyourou = false;
		isMovingToKassen = false;
	}

	public void setInfo(int kuniId, int daimyoId, int playerNum, int playerDaimyoId) {
		this.kuniId = kuniId;
		this.daimyoId = daimyoId;
		this.playerNum = playerNum;
		this.playerDaimyoId = playerDaimyoId;
	}

	public bool isSameInfo(int kuniId, int playerNum) {
		return this.kuniId == kuniId && this.playerNum == playerNum;
	}

	public void OnClick() {
		if (btn != null) {
			// The animation icon forwards to the list button, so both use that button's stored
			// info.
			btn.GetComponent<GvGAttackButton>().OnClick();
			return;
		}
		if (kuniId == 0) {
			// 国メニューの出陣: 国と大名はメニューから、自分の大名の合戦
			GvGMenuInfo info = GvGMenuInfo.getInfo();
			// Passing the player's own daimyo as playerDaimyoId makes the alliance check below
			// give 0.
			setInfo(info.kuniId, info.daimyoId, 0, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId);
		}
		// 同盟の合戦には同盟大名として参戦する
		GvGPlayer myGvGPlayer = GvGDataStore.getInstance().MyGvGPlayer;
		int myDaimyoId = myGvGPlayer.GvGDaimyoId;
		myGvGPlayer.KassenDoumeiDaimyoId = (playerDaimyoId != myDaimyoId && daimyoId != myDaimyoId) ? playerDaimyoId : 0;
		doAttack(kuniId, daimyoId, true);
	}

	/// <summary>
	/// 出陣: 兵糧を使い、参戦者と城の情報を読んで合戦シーンへ
	/// </summary>
	public static void doAttack(int kuniId, int daimyoId, bool useHyourou) {
		if (isMovingToKassen) {
			return;
		}
		// 兵がいなければ出陣できない (次の合戦と同じ)
		if (GvGDataStore.getInstance().MyGvGPlayer.HPNow == 0) {
			Message.MakeMessage(400);
			return;
		}
		if (useHyourou) {
			if (Hyourou.get() < USE_HYOUROU) {
				Message.HyourouMovieMessage(false);
				return;
			}
			// Provisions are taken before any server call, which is why every failure path must
			// refund them through cancel.
			Hyourou.sub(USE_HYOUROU);
			isUseHyourou = true;
		}
		isMovingToKassen = true;
		showWaitPanel(true);
		GvGDataStore gvgDataStore = GvGDataStore.getInstance();
		gvgDataStore.KassenKuniId = kuniId;
		// 国の大名 (同盟参戦なら同盟大名) でなければ攻撃側
		GvGPlayer me = gvgDataStore.MyGvGPlayer;
		// Example: in a battle for daimyo 5, daimyo 5 with no alliance defends (IsAttack false),
		// an ally of daimyo 7 attacks, and an ally of daimyo 5 defends.
		me.IsAttack = daimyoId != (me.KassenDoumeiDaimyoId != 0 ? me.KassenDoumeiDaimyoId : me.GvGDaimyoId);
		// Only an error stops the chain at this step; otherwise the castle read follows.
		gvgDataStore.getKassenPlayerList(kuniId, daimyoId, me.KassenDoumeiDaimyoId, (NCMBException e, List<GvGPlayer> list) => {
			if (e != null) {
				cancel();
				return;
			}
			LoadShiroInfo(kuniId, true);
		});
	}

	/// <summary>
	/// 合戦地の今の城 (建っている中で一番小さいステージ) とその砦を読む
	/// isLoadScene: 合戦シーンへ移動する。false なら次の合戦を始める
	/// </summary>
	public static void LoadShiroInfo(int kuniId, bool isLoadScene) {
		GvGDataStore gvgDataStore = GvGDataStore.getInstance();
		GvGDataStore.getShiroListAsync(kuniId, (NCMBException e, List<GvGShiro> list) => {
			// A province with no castles at all first gets a stage-10 castle at minimum HP
			// inserted, and then this method runs again with the same arguments.
			if (e == null && list.Count == 0) {
				// 城がまだ無い国は内政画面と同じく本丸を建ててから
				GvGDataStore.InsertShiroAsync(kuniId, 10, GvGShiro.MIN_HP, 0, 0, (NCMBException e3, string objectId) => {
					LoadShiroInfo(kuniId, isLoadScene);
				});
				return;
			}
			// Only built castles count; if none remain, or the read failed, the departure is
			// cancelled.
			list = list.FindAll(shiro => shiro.IsBuilt());
			if (e != null || list.Count == 0) {
				cancel();
				return;
			}
			// Example: built stages 10, 3 and 7 sort to 3, 7, 10, so the stage 3 castle becomes
			// the battleground.
			list.Sort((a, b) => a.GvGStageId - b.GvGStageId);
			GvGShiro kassenShiro = list[0];
			GvGDataStore.getTorideListWithStageIdAsync(kuniId, kassenShiro.GvGStageId, (NCMBException e2, List<GvGToride> torideList) => {
				if (e2 != null) {
					cancel();
					return;
				}
				// Stored only after the fort read succeeds, so the castle and forts in the store
				// always belong to the same stage.
				gvgDataStore.KassenShiro = kassenShiro;
				gvgDataStore.ListKassenToride = torideList;
				if (isLoadScene) {
					// The wait panel is not closed on this path before the scene load.
					PhotonNetwork.LoadLevel("gvgKassen");
				} else {
					showWaitPanel(false);
					GvGGameScene.getInstance().initStart();
				}
			});
		});
	}

	// 出陣できなかった時は兵糧を戻す
	private static void cancel() {
		showWaitPanel(false);
		Message.MakeMessage(335);
		// Refunds only when this departure actually paid.
		if (isUseHyourou) {
			Hyourou.add(USE_HYOUROU);
		}
		clearUseHyourouFlag();
	}

	public static void showWaitPanel(bool isShow) {
		// Any existing panel is closed first, so at most one wait panel is tracked.
		if (waitPanel != null) {
			waitPanel.Close();
			waitPanel = null;
		}
		if (isShow) {
			waitPanel = WaitPanel.Show();
		}
	}
}
