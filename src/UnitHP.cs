/*
 * Shared HP logic for both sides. The master computes damage, lowers the front soldier or the
 * unit's life, and sends the new values to other clients. Those clients apply the values through
 * notifyHPInfo or notifyLife and remove dead units locally. Losing a soldier lowers defence and
 * melee attack by one soldier's Heisyu values and removes the surplus Child objects. On death, the
 * master scores kunkou for the attacker and broadcasts the deaths.
 */
using UnityEngine;

/// <summary>
/// PlayerHP と EnemyHP の共通部分。ダメージはマスターだけが計算し、結果を RPC で他のクライアントへ配る。
/// 兵（childQty 人、一人 childHP、先頭の兵の残り childHPTmp）が先に減り、兵がいなくなると life が減る。
/// life が 0 になると部隊は死ぬ。
/// </summary>
public abstract class UnitHP : Photon.MonoBehaviour
{
	public float life;
	public float initLife;
	public float dfc;
	public bool taisyo;
	public int childHP;
	public int childQty;
	public float childHPTmp;

	// 近接の攻撃力（兵が減ると下がる）
	protected abstract float MeleeAttack { get; set; }

	// 側はタグで決まる（PlayerHP は Player、EnemyHP は Enemy）
	protected void Awake() {
		tag = this is PlayerHP ? Consts.TAG_PLAYER : Consts.TAG_ENEMY;
	}

	protected void Start() {
		// 先頭の兵は満タンから
		childHPTmp = childQty > 0 ? childHP : 0;
		// マスター以外は今の値をマスターに問い合わせる
		if (!PhotonNetwork.isMasterClient) {
			GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.requestSyncLife, PhotonTargets.MasterClient, photonView.viewID, PhotonNetwork.player.ID);
		}
	}

	public float getTotalLife() {
		// The front soldier counts with its remainder and the others at full HP. life 100, childHP
		// 30, childQty 3 and childHPTmp 10 give 170. With no soldiers childHP is 0, so only life
		// counts.
		return life + childHP * (childQty - 1) + childHPTmp;
	}

	// ダメージを受ける（マスターのみ）
	public void damage(float attack, GameObject attacker) {
		if (attack <= 0f) {
			return;
		}
		// Attack 10 against dfc 10 deals 100 / 20 = 5; with dfc 0 the full 10 lands.
		float point = attack * attack / (attack + dfc);
		PhotonView view = GvGSceneRPC.getPhotonView();
		if (childQty > 0) {
			// Only the front soldier takes the hit; damage beyond its remainder is not passed on
			// to the next soldier or to life.
			childHPTmp -= point;
			if (childHPTmp <= 0f) {
				reduceQty();
			}
			view.RPC(GvGSceneRPC.Func.notifyBusyoHPInfo, PhotonTargets.Others, photonView.viewID, point, life, childQty, childHPTmp, dfc, MeleeAttack);
		} else {
			life -= point;
			if (life < 0f) {
				life = 0f;
			}
			view.RPC(GvGSceneRPC.Func.notifyLifeBusyoOnly, PhotonTargets.Others, photonView.viewID, life);
		}
		updateMyHP();
		if (life <= 0f) {
			dead(attacker);
		}
	}

	// 兵を一人減らす
	public void reduceQty() {
		if (childQty == 0) {
			return;
		}
		Heisyu heisyu = GetComponent<Heisyu>();
		childQty--;
		// Each soldier carries the Heisyu atk and dfc, so losing one subtracts them; the next
		// soldier starts at full HP.
		dfc -= heisyu.dfc;
		MeleeAttack -= heisyu.atk;
		childHPTmp = childQty > 0 ? childHP : 0;
		if (childQty == 0) {
			childHP = 0;
		}
		removeChild();
	}

	// マスターからの通知
	public void notifyHPInfo(float damage, float life, int childQty, float childHPTmp, float dfc, float attack) {
		this.life = life;
		this.childQty = childQty;
		this.childHPTmp = childHPTmp;
		this.dfc = dfc;
		if (childQty == 0) {
			childHP = 0;
		}
		MeleeAttack = attack;
		removeChild();
		updateMyHP();
		deadIfZero();
	}

	protected void notifyLife(float life) {
		this.life = life;
		updateMyHP();
		deadIfZero();
	}

	// 死んだ部隊はこのクライアントでも消す
	void deadIfZero() {
		if (life <= 0f) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	// 問い合わせたプレイヤーにだけ今の値を送る（マスター）
	protected void requestSyncLife(int playerId) {
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			if (player.ID == playerId) {
				GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.notifyBusyoHPInfo, player, photonView.viewID, 0f, life, childQty, childHPTmp, dfc, MeleeAttack);
			}
		}
	}

	// 兵数を超えた兵（Child番号）を消す
	void removeChild() {
		foreach (Transform child in transform) {
			// Children are named Child followed by a number, so with childQty 2, Child3 and higher
			// are destroyed.
			if (child.name.StartsWith("Child") && int.Parse(child.name.Substring(5)) > childQty) {
				Destroy(child.gameObject);
			}
		}
	}

	// 自分の武将なら現在HPを反映
	void updateMyHP() {
		GvGAvator avator = GetComponent<GvGAvator>();
		if (avator != null && avator.IsMine) {
			// Only the local player's own busyo writes its total to the data store, truncated to
			// an int.
			GvGDataStore.getInstance().MyGvGPlayer.HPNow = (int)getTotalLife();
		}
	}

	// 死亡（マスターのみ）。城・砦の記録、武将の死亡、大将、勲功を処理してから全員から消す
	void dead(GameObject attacker) {
		PhotonView view = GvGSceneRPC.getPhotonView();
		int kokudaka = GvGConsts.Kunkou.normal;
		string deadName = name;
		// A castle or fort gives its own kunkou value and removes its record; a castle takes its
		// name from the battle castle.
		if (name == Consts.Name.shiro) {
			kokudaka = GvGConsts.Kunkou.shiro;
			deadName = GvGDataStore.getInstance().KassenShiro.GetName();
			GvGGameScene.getInstance().deleteShiroRecord(attacker);
		} else if (name == Consts.Name.toride) {
			kokudaka = GvGConsts.Kunkou.toride;
			GvGGameScene.getInstance().deleteTorideRecord(gameObject);
		} else {
			GvGAvator avator = GetComponent<GvGAvator>();
			// 武将本体（名前が武将ID）のみ。剣豪などは消すだけ
			if (avator != null && avator.PlayerInfo != null && name == avator.PlayerInfo.GvGBusyoId.ToString()) {
				GvGPlayer player = avator.PlayerInfo;
				deadName = player.UserName;
				GvGDataStore.getInstance().updateIsDead(player.ObjectId, true);
				view.RPC(GvGSceneRPC.Func.notifyDeadBusyo, PhotonTargets.All, player.UserId);
				// A commander's death gives soudaisyo kunkou and is announced for that side.
				if (taisyo) {
					kokudaka = GvGConsts.Kunkou.soudaisyo;
					if (this is PlayerHP) {
						view.RPC(GvGSceneRPC.Func.notifyDeadPlayerTaisyo, PhotonTargets.All, player.GvGDaimyoId);
					} else {
						view.RPC(GvGSceneRPC.Func.notifyDeadEnemyTaisyo, PhotonTargets.All);
					}
				}
			}
		}
		GvGPlayer attackerPlayer = GvGGameScene.getGvGPlayerFromAttackerObject(attacker);
		// Kunkou goes only to an attacker that maps to a GvG player; otherwise nothing is scored
		// or shown.
		if (attackerPlayer != null) {
			GvGDataStore.addKunkou(attackerPlayer.ObjectId, kokudaka);
			view.RPC(GvGSceneRPC.Func.notyfyPopupKunkou, PhotonTargets.All, kokudaka, deadName, GvGSceneRPC.getPhotonViewId(attacker));
		}
		// 勝敗判定から外してから消す
		gameObject.SetActive(false);
		AppUtil.DestroyObject(gameObject, false);
	}

	// 一番近い敵側の部隊（range以内）
	public static UnitHP findTarget(GameObject self, float range) {
		bool isPlayer = self.tag == Consts.TAG_PLAYER;
		UnitHP target = null;
		foreach (UnitHP hp in FindObjectsOfType<UnitHP>()) {
			if ((hp is EnemyHP) == isPlayer && hp.life > 0f) {
				float dis = Vector3.Distance(self.transform.position, hp.transform.position);
				if (dis <= range) {
					// range shrinks to each match's distance, so the last target kept is the
					// nearest. The side test makes Player-tagged units target EnemyHP and all
					// other units target the rest.
					range = dis;
					target = hp;
				}
			}
		}
		return target;
	}
}
