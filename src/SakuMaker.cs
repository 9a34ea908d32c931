/*
 * Spawns the units a strategy calls for and configures units once they are spawned. Start runs
 * only on the master client: it resolves the user who owns the strategy from the instantiation
 * data, then sends one RPC per unit to the master. The static init methods receive the values
 * those RPCs carry and all end in setupUnit. setupUnit turns a prefab into a unit of one side and
 * one troop type by tagging it, keeping only the matching HP and attack components and filling in
 * their stats.
 */
using UnityEngine;

/// <summary>
/// 部隊を出す策。値は GvGSakuInstantiate が入れる。出た部隊（剣豪・伏兵・鉄砲傭兵）の設定もここで行う。
/// </summary>
public class SakuMaker : MonoBehaviour
{
	public enum TypeHukuhei {
		Hukuhei,
		TeppouYouhei,
		SenpouRourakuPlayer,
		SenpouRourakuEnemy,
	}

	public int sakuId;
	public int sakuEffect;
	public Vector2 vect;
	public string sakuHeisyu;
	public float sakuHeiSts;
	public int sakuBusyoId;
	public float sakuBusyoSpeed;
	public string kengouCd;
	public int kengouQty;
	public bool isMineInGvG;	//自分が使った策か
	public bool isGvGAttack;	//攻撃側の策か

	public const string HukuheiPath = "Prefabs/Saku/hukuhei";	//伏兵・鉄砲傭兵のプレハブ

	// マスターが策の部隊を出させる: 鉄砲傭兵は一隊、伏兵は sakuEffect 隊、剣豪は kengouQty 人（縦に並べる）
	void Start() {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		// instantiationData[0] holds the Photon player ID. The matching player's NickName becomes
		// the user id, which stays null if no player matches.
		long playerId = (long)GetComponent<PhotonView>().instantiationData[0];
		string userId = null;
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			if (player.ID == playerId) {
				userId = player.NickName;
			}
		}
		PhotonView view = GvGSceneRPC.getPhotonView();
		if (sakuId == (int)GvGConsts.Saku.YOUHEI) {
			view.RPC(GvGSceneRPC.Func.makeTeppouYouhei, PhotonTargets.MasterClient, userId, HukuheiPath, vect, sakuHeiSts, sakuBusyoSpeed, isGvGAttack);
			return;
		}
		bool isHukuhei = sakuId == (int)GvGConsts.Saku.HUKUHEI;
		// The loop makes sakuEffect units for hukuhei and kengouQty for kengou. Each unit is
		// placed 5 units above the previous one, so i = 2 sits at vect.y + 10.
		for (int i = 0; i < (isHukuhei ? sakuEffect : kengouQty); i++) {
			Vector2 pos = new Vector2(vect.x, vect.y + 5f * i);
			if (isHukuhei) {
				view.RPC(GvGSceneRPC.Func.makeHukuhei, PhotonTargets.MasterClient, userId, HukuheiPath, isGvGAttack, sakuHeiSts, sakuBusyoSpeed, sakuHeisyu, sakuBusyoId, pos, Vector2.zero);
			} else {
				// 剣豪の強さは伏兵と同じく兵の値から
				view.RPC(GvGSceneRPC.Func.makeSakuKengou, PhotonTargets.MasterClient, playerId, userId, "gvgTestRoot", pos, kengouCd, (int)sakuHeiSts, (int)sakuHeiSts, (int)(sakuBusyoSpeed * 10f), (int)sakuHeiSts, !isGvGAttack, false);
			}
		}
	}

	// 剣豪（値は makeSakuKengou が送った順）
	public static void initKengouForGvG(GameObject obj, Vector2 pos, string kengouName, int kengouHp, int kengouAtk, int kengouSpd, int kengouDfc, bool isEnemy) {
		obj.name = "kengou";
		obj.transform.position = pos;
		// Speed arrives as an int of ten times the value, so 1.25 was sent as 12 and is restored
		// here as 1.2.
		setupUnit(obj, !isEnemy, "KB", kengouHp, kengouAtk, kengouDfc, kengouSpd / 10f);
	}

	// 極意の剣豪の名乗り
	public static void initGokuiSakuMessage(GameObject obj, GameObject kengouObj, string kengouName) {
		Message.MakeKassenMessageTouchable(kengouName);
	}

	// 伏兵（値は makeHukuhei が送った順）
	public static void initHukuheiAfter(GameObject obj, string tag, float sakuHeiSts, float sakuBusyoSpeed, string sakuHeisyu, int sakuBusyoId, Vector2 sashimonoPos) {
		setupUnit(obj, tag == Consts.TAG_PLAYER, sakuHeisyu, sakuHeiSts, sakuHeiSts, sakuHeiSts, sakuBusyoSpeed);
	}

	// 鉄砲傭兵
	public static void initTeppouYohei(GameObject obj, float sakuHeiSts, float sakuBusyoSpeed, bool isPlayer) {
		setupUnit(obj, isPlayer, "TP", sakuHeiSts, sakuHeiSts, sakuHeiSts, sakuBusyoSpeed);
	}

	// 出た兵を片方の側の部隊にする
	public static void setupUnit(GameObject obj, bool isPlayer, string heisyu, float life, float atk, float dfc, float speed) {
		obj.tag = isPlayer ? Consts.TAG_PLAYER : Consts.TAG_ENEMY;
		obj.layer = LayerMask.NameToLayer(isPlayer ? Consts.LAYER_PLAYER : Consts.LAYER_ENEMY);
		// HP と攻撃はその側・兵種のものだけにする（伏兵のプレハブは持たず、剣豪の gvgTestRoot は攻撃側のものを持つ）
		bool isLong = heisyu == "TP" || heisyu == "YM";
		// TP and YM units shoot with AttackLong; all other troop types get the melee attack
		// component of their side.
		keep<PlayerHP>(obj, isPlayer);
		keep<EnemyHP>(obj, !isPlayer);
		keep<PlayerAttack>(obj, isPlayer && !isLong);
		keep<EnemyAttack>(obj, !isPlayer && !isLong);
		keep<AttackLong>(obj, isLong);
		// Only one UnitHP and one UnitAttack are left at this point, so these lookups return the
		// components of the chosen side.
		UnitHP hp = obj.GetComponent<UnitHP>();
		hp.life = life;
		hp.initLife = life;
		hp.dfc = dfc;
		obj.GetComponent<Heisyu>().heisyu = heisyu;
		UnitMover mover = obj.GetComponent<UnitMover>();
		mover.heisyu = heisyu;
		mover.speed = speed;
		obj.GetComponent<UnitAttack>().attack = atk;
		if (isLong) {
			string side = isPlayer ? "Prefabs/Player/Player" : "Prefabs/Enemy/Enemy";
			// The prefab path joins side and type, so a player-side YM unit loads
			// Prefabs/Player/PlayerArrow.
			obj.GetComponent<AttackLong>().bullet = Resources.Load(side + (heisyu == "YM" ? "Arrow" : "Bullet")) as GameObject;
		}
	}

	// 要るものは付け、要らないものは外す
	static void keep<T>(GameObject obj, bool need) where T : Component {
		// DestroyImmediate, rather than Destroy, removes the component before setupUnit queries
		// the object again.
		T c = obj.GetComponent<T>();
		if (need && c == null) {
			obj.AddComponent<T>();
		} else if (!need && c != null) {
			Object.DestroyImmediate(c);
		}
	}
}
