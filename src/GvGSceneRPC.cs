/*
 * Serves as the Photon RPC hub for GvG battles, attached to the scene object named "GameScene",
 * which the static getters find by name. Senders pass names from the nested Func class to
 * PhotonView.RPC, and PUN calls the [PunRPC] method with that name on each target client. Most
 * handlers turn a view ID into a GameObject with FindPhotonView, which scans every active
 * PhotonView, and then pass the work to a component found on it. The spawning RPCs pack their
 * parameters into an object array and create a networked scene object through
 * PhotonNetwork.InstantiateSceneObject. The array order is the instantiation data the spawned
 * object receives.
 */
using NCMB;
using UnityEngine;

public class GvGSceneRPC : Photon.MonoBehaviour
{
    void Start()
    {
	}
    
    void Update()
    {
    }
	
	// シーンのGvGSceneRPCを取得。
	public static GvGSceneRPC getObject() {
		// The lookup is by name, so this returns null when no object is named "GameScene".
		GameObject obj = GameObject.Find ("GameScene");
		if (obj != null) {
			return obj.GetComponent<GvGSceneRPC> ();
		}
		return null;
	}

	// photon.ViewをLocalから呼び出し。
	public static PhotonView getPhotonView() {
			GameObject obj = GameObject.Find ("GameScene");
			if (obj != null) {
				// This reaches GetComponent on the found object without checking for null.
				return obj.GetComponent<GvGSceneRPC> ().photonView;
			}
			return null;
	}

	public class Func {
		/// <summary>
		/// Each string equals the name of a [PunRPC] method below, because PUN resolves the call by
		/// method name. Renaming a method without its string, or the other way round, breaks the
		/// call, and that includes the spelling notyfyPopupKunkou.
		/// </summary>
		public static string makeSakuKengou = "makeSakuKengou";
		public static string makeSakuEffect = "makeSakuEffect";
		public static string makeHukuhei = "makeHukuhei";
		public static string makeTeppouYouhei = "makeTeppouYouhei";
		public static string requestCreateBusyo = "requestCreateBusyo";
		public static string senpouReduceQty = "senpouReduceQty";
		public static string senpouRecoveryStatus = "senpouRecoveryStatus";
		public static string senpouPutMessage = "senpouPutMessage";
        public static string SwitchPlayerToEnemy = "SwitchPlayerToEnemy";
        public static string fireBullet = "fireBullet";
        public static string fireBulletForBuilding = "fireBulletForBuilding";
        public static string notifyDeadBusyo = "notifyDeadBusyo";
        public static string notifyBusyoHPInfo = "notifyBusyoHPInfo";
        public static string notifyExitKassen = "notifyExitKassen";
        public static string notifyDeadPlayerTaisyo = "notifyDeadPlayerTaisyo";
        public static string notifyDeadEnemyTaisyo = "notifyDeadEnemyTaisyo";
        public static string notyfyPopupKunkou = "notyfyPopupKunkou";
        public static string notifyLifeBusyoOnly = "notifyLifeBusyoOnly";
        public static string requestSyncLife = "requestSyncLife";
    }

    // 剣豪を生成。
    [PunRPC]
	public void makeSakuKengou(long playerId , string userId, string prefabPath, Vector2 vect, string kengouName, int kengouHp, int kengouAtk, int kengouSpd, int kengouDfc,bool isEnemy,bool isGokui) {
			// Whatever prefab path the caller sends, the prefab loaded is always "gvgTestRoot".
			prefabPath = "gvgTestRoot";
			// isGokui picks the object type: GOKUI when true, KENGOU otherwise. The second array
			// slot carries that type.
			object[] temp = new object[] { playerId, isGokui ? GvGConsts.OBJTYPE.GOKUI : GvGConsts.OBJTYPE.KENGOU, userId, vect, kengouName, kengouHp, kengouAtk, kengouSpd, kengouDfc, isEnemy };
			PhotonNetwork.InstantiateSceneObject (prefabPath, vect, Quaternion.identity, 0, temp);
	}
    
    private void destroyObject(MonoBehaviour obj)
    {
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }

	// 策の効果を生成。
	[PunRPC]
	public void makeSakuEffect(string prefabPath, long playerId, int sakuId, int sakuEffect, Vector2 pos, string sakuHeisyu, float sakuHeiSts, int sakuBusyoId, float sakuBusyoSpeed, string kengouCd, int kengouQty, bool isAttack){
		Debug.Log ("RPC pos:" + pos);
		Debug.Log ("RPC playerId:" + playerId);
		object[] temp = new object[] {playerId , sakuId, sakuEffect, pos, sakuHeisyu, sakuHeiSts, sakuBusyoId, sakuBusyoSpeed, kengouCd, kengouQty, isAttack};
		// The prefab is created at the origin; the real position travels inside the data array as
		// pos.
		PhotonNetwork.InstantiateSceneObject(prefabPath, new Vector3(0, 0, 0), Quaternion.identity, 0, temp);
	}

    [PunRPC]
    public void makeHukuhei(string userId, string prefabPath, bool isGvGAttack, float sakuHeiSts, float sakuBusyoSpeed, string sakuHeisyu, int sakuBusyoId, Vector2 pos, Vector2 sashimonoPos)
    {
        // The first element, TypeHukuhei.Hukuhei, tells the spawned object which kind it is. This
        // array holds eight entries.
        object[] temp = new object[] { SakuMaker.TypeHukuhei.Hukuhei, userId, isGvGAttack, sakuHeiSts, sakuBusyoSpeed, sakuHeisyu, sakuBusyoId, sashimonoPos };
        PhotonNetwork.InstantiateSceneObject(prefabPath, pos, Quaternion.identity, 0, temp);
    }

    [PunRPC]
    public void makeTeppouYouhei(string userId, string prefabPath, Vector2 pos, float sakuHeiSts, float sakuBusyoSpeed, bool isGvGAttack)
    {
        // This array starts with TypeHukuhei.TeppouYouhei and holds five entries, a different
        // layout from makeHukuhei's.
        object[] temp = new object[] { SakuMaker.TypeHukuhei.TeppouYouhei, userId, sakuHeiSts, sakuBusyoSpeed, isGvGAttack };
        PhotonNetwork.InstantiateSceneObject(prefabPath, pos, Quaternion.identity, 0, temp);
    }
    
    [PunRPC]
    public void requestCreateBusyo(string playerId, bool isCPU, bool isAttack, int hpNow, int stagePlaceId, int stageJinkeiId, int kunkouAcm, bool isSoudaisyo)
    {
        Debug.Log("requestCreateBusyo: start - " + playerId);
        // The player record is fetched asynchronously, so all checks and the spawn happen later in
        // this callback, not before requestCreateBusyo returns.
        GvGDataStore.getGvGPlayerFromUserId(playerId, delegate (NCMBException e, NCMBObject obj, GvGPlayer gvgPlayer)
        {
            bool isOk = false;
            // The checks run in this order: fetch failure, already in battle, dead, avatar object
            // already present in this scene, and only then the spawn. The first one that matches
            // stops the spawn.
            if (e != null || obj == null)
            {
                Debug.Log("requestCreateBusyo: fetch error - " + playerId);
            }
            else
            {
                // The shared player list is refreshed with every successful fetch, even when the
                // checks below refuse the spawn.
                GvGDataStore.getInstance().updateListKassenAllPlayerList(gvgPlayer);
                bool inKassen = System.Convert.ToBoolean(obj[GvGPlayer.Column.inKassen]);
                bool isDead = System.Convert.ToBoolean(obj[GvGPlayer.Column.isDead]);

                if (inKassen)
                {
                    Debug.Log("requestCreateBusyo: " + playerId + "is already in kassen");
                } else if (isDead)
                {
                    if (isCPU)
                    {
                        Debug.Log("requestCreateBusyo: " + playerId + "is dead & cpu");
                    }
                    else
                    {
                        Debug.Log("requestCreateBusyo: " + playerId + "is dead & not cpu");
                    }
                } else if (isExistBusyoObject(playerId)){
                	Debug.LogError("requestCreateBusyo: " + playerId + "is already exist!");
                } else
                {
                    Debug.Log("requestCreateBusyo: " + playerId + "start");
                    object[] temp = new object[] { playerId, GvGConsts.OBJTYPE.BUSYO, isCPU, isAttack, hpNow, stagePlaceId, stageJinkeiId, kunkouAcm , isSoudaisyo };
                    PhotonNetwork.InstantiateSceneObject("gvgTestRoot", new Vector3(0, 0, 0), Quaternion.identity, 0, temp);
                    isOk = true;
                }
            }
            // The master counts a placed busyo for every request, including failed fetches and
            // refused spawns.
            if (PhotonNetwork.isMasterClient)
            {
                GvGGameScene.getInstance().AddCountPlacedBusyo();
            }
        }
        );
    }

    private bool isExistBusyoObject(string userId)
    {
        // This scans every active PhotonView and checks its GvGAvator's user ID. FindBusyoObject
        // does the same search but returns the object.
        PhotonView[] objects = FindObjectsOfType<PhotonView>();
        if (objects != null)
        {
            foreach (PhotonView view in objects)
            {
                GameObject obj = view.gameObject;
                if (obj != null)
                {
                    GvGAvator avator = obj.GetComponent<GvGAvator>();
                    if (avator != null)
                    {
                        GvGPlayer player = avator.PlayerInfo;
                        if (player != null   && player.UserId == userId)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }


    [PunRPC]
	public void senpouReduceQty(int viewId){
        // A view ID with no object makes this RPC do nothing.
        GameObject applyObj = GvGSceneRPC.FindPhotonView(viewId);
        if (applyObj == null)
        {
            return;
        }
        // The presence of EnemyHP decides the side: enemy reduction if it is there, player
        // reduction otherwise.
        if (applyObj.GetComponent<EnemyHP>())
        {
            SenpouBetray.reduceQtyEnemy(null, applyObj.transform);
        } else
        {
            SenpouBetray.reduceQtyPlayer(null, applyObj.transform);
        }
    }
        
	[PunRPC]
	public void senpouRecoveryStatus(int viewId, float initCoolTime, float initDisTarget){
		GameObject applyObj = GvGSceneRPC.FindPhotonView(viewId);
		if (applyObj != null) {
			// The cooldown and range values are passed through to SenpouController, and only when
			// the target object exists.
			SenpouController.RecoveryStatus (applyObj, initCoolTime, initDisTarget);
		}
	}
	
	[PunRPC]
	public void senpouPutMessage(int viewId, int busyoId, string senpouName, string senpouSerihu){
		GameObject applyObj = GvGSceneRPC.FindPhotonView (viewId);
		if (applyObj != null) {
			SenpouController.makeSenpouMessage(applyObj, busyoId, senpouName, senpouSerihu);
		}
	}

	// PhotonViewなViewIDを持ったオブジェクトの検索ネタ
	public static int getPhotonViewId(GameObject gameObject) {
		// Returns 0 when the object is null or has no PhotonView.
		int viewId = 0;
		if (gameObject != null) {
            PhotonView photonObj = gameObject.GetComponent<PhotonView>();
            if (photonObj != null) {
				viewId = photonObj.viewID;
			}
		}
        Debug.Log("getPhotonViewId:" + viewId);
        return viewId;
	}

	// PhotonViewIDで対象のオブジェクトを検索（戻値はPhotonViewIDのオブジェクト）
	public static GameObject FindPhotonView(int viewId)
	{
		// This is a linear scan over active PhotonViews on every call, and it returns the first
		// match. A miss logs and returns null, and each caller above checks for that null.
		PhotonView[] objects = FindObjectsOfType<PhotonView>();
		if (objects != null) {
			foreach (PhotonView view in objects) {
				if (view.viewID == viewId) {
					return view.gameObject;
				}
			}
		}
		Debug.Log ("FindPhotonView: not found");
		return null;
	}

    // Player將軍を裏切り者にする。
    [PunRPC]
    public void SwitchPlayerToEnemy(int viewId, string messageBetray, int daimyoId)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            GvGAvator avator = obj.GetComponent<GvGAvator>();
            if (avator != null)
            {
                avator.SwitchPlayerToEnemy(daimyoId);
                // The avatar switches side even when no message is sent; the two-line message
                // appears only for a non-empty string.
                if (messageBetray != null && messageBetray.Length > 0)
                {
                    Message.MakeKassenMesage2Line(messageBetray);
                }
            }
        }
    }

    // 発射。（弾丸において）
    [PunRPC]
    public void fireBullet(int viewId, bool leftFlag, Vector3 position, Quaternion rotation, float aim)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            AttackLong attack = obj.GetComponent<AttackLong>();
            if (attack != null)
            {
                // leftFlag is passed straight to AttackLong.Fire along with the sender's position,
                // rotation and aim.
                attack.Fire(leftFlag, position, rotation, aim);
            }
        }
    }

    // 発射（建物において）建物がplayerかどうか分からないので複製。
    [PunRPC]
    public void fireBulletForBuilding(int viewId, Vector3 position, Quaternion rotation, float aim)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            AttackLongBuilding attack = obj.GetComponent<AttackLongBuilding>();
            if (attack != null)
            {
                // This receives the broadcast from AttackLongBuilding.Update and spawns the same
                // bullet locally with the master's position, rotation and aim.
                attack.Attack(position, rotation, aim);
            }
        }
    }

    // 死亡を通知
    [PunRPC]
    public void notifyDeadBusyo(string userId)
    {
        // Every client gets this, but only the client whose own player has this user ID shows the
        // dead dialog.
        if (GvGDataStore.getInstance().MyGvGPlayer.UserId == userId) {
            GvGGameScene.getInstance().showDeadDialog();
        }
    }

    // ライフを通知
    [PunRPC]
    public void notifyBusyoHPInfo(int viewId, float damage, float life, int childQty, float childHPTmp, float dfc, float attack)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            PlayerHP playerHP  = obj.GetComponent<PlayerHP>();
            // PlayerHP and EnemyHP are checked separately, so an object that has both gets both
            // updates.
            if (playerHP)
            {
                playerHP.notifyHPInfo(damage, life, childQty, childHPTmp, dfc, attack);
            }
            EnemyHP enemyHP = obj.GetComponent<EnemyHP>();
            if (enemyHP)
            {
                enemyHP.notifyHPInfo(damage, life, childQty, childHPTmp, dfc, attack);
            }
        }
    }

    // ライフを通知（自分の武将のみ）
    [PunRPC]
    public void notifyLifeBusyoOnly(int viewId, float life)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            PlayerHP playerHP = obj.GetComponent<PlayerHP>();
            if (playerHP)
            {
                // PlayerHP and EnemyHP each get the variant for their own side.
                playerHP.notifyLifePlayer(life);
            }
            EnemyHP enemyHP = obj.GetComponent<EnemyHP>();
            if (enemyHP)
            {
                enemyHP.notifyLifeEnemy(life);
            }
        }
    }

    // 自分の武将の数値の同期をリクエスト
    [PunRPC]
    public void requestSyncLife(int viewId, int playerId)
    {
        GameObject obj = GvGSceneRPC.FindPhotonView(viewId);
        if (obj != null)
        {
            PlayerHP playerHP = obj.GetComponent<PlayerHP>();
            if (playerHP)
            {
                // playerId is passed to whichever HP component exists.
                playerHP.requestSyncLifePlayer(playerId);
            }
            EnemyHP enemyHP = obj.GetComponent<EnemyHP>();
            if (enemyHP)
            {
                enemyHP.requestSyncLifeEnemy(playerId);
            }
        }
    }

    // 武将実体を検索
    public static GameObject  FindBusyoObject(string userId)
    {
        PhotonView[] objects = FindObjectsOfType<PhotonView>();
        if (objects != null)
        {
            foreach (PhotonView view in objects)
            {
                GameObject obj = view.gameObject;
                if (obj != null)
                {
                    GvGAvator avator = obj.GetComponent<GvGAvator>();
                    if (avator != null)
                    {
                        GvGPlayer player = avator.PlayerInfo;
                        if (player != null && player.UserId == userId)
                        {
                            Debug.Log("FindBusyoObject: found object! " + obj.name);
                            return obj;
                        }
                    }
                }
            }
        }
        Debug.Log("FindBusyoObject: not found");
        return null;
    }

    // あるプレイヤーの退却を通知
    [PunRPC]
    public void notifyExitKassen(string userId)
    {
        // Nothing happens unless the busyo object is found locally.
        GameObject playerObj = FindBusyoObject(userId);
        if (playerObj != null)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master destroys the object, while every client that finds it shows the
                // message below.
                AppUtil.DestroyObject(playerObj, false);
            }
            GvGPlayer player = GvGDataStore.getInstance().getPlayerInfo(userId);
            if (player != null)
            {
                // The message appears only when player info exists for this user ID, with the
                // player's name filled in.
                Message.MakeKassenMessageTouchable(
                    string.Format(Message.GetMessage(401), player.UserName));
            }
        }
    }

    // 味方大将の死亡を通知。
    [PunRPC]
    public void notifyDeadPlayerTaisyo(int daimyoId)
    {
        // The daimyo ID is passed through to PlayerHP with no lookup here.
        PlayerHP.deadTaisyoForGvG(daimyoId);
    }

    // 敵大将が死亡を通知。
    [PunRPC]
    public void notifyDeadEnemyTaisyo()
    {
        // This call takes no arguments, unlike the allied leader notice above.
        EnemyHP.deadTaisyo();
    }

    // 加増をポップアップ
    [PunRPC]
    public void notyfyPopupKunkou(int kokudaka, string deadName, int attackerViewId)
    {
        GameObject attackerObj = GvGSceneRPC.FindPhotonView(attackerViewId);
        if (attackerObj != null)
        {
            // The popup needs the attacker's object; a missing view ID logs an error and shows
            // nothing.
            PlayerHP.popupGvGKunkou(kokudaka, deadName, attackerObj);
        } else
        {
            Debug.LogError("popupKunkou: " + deadName + " viewId:" + attackerViewId);
        }
    }
}
