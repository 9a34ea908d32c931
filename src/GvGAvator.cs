/*
 * Sets up a networked battle unit when Photon spawns it, reading an instantiation-data array in
 * which slot 1 picks the kind of object. For a general (BUSYO), the player record comes from the
 * data store, or is fetched from NCMB while the object stays hidden, and the status sent with the
 * spawn is copied onto it before the instance is built. Defending units are then flipped from
 * player side to enemy side by swapping tag, layer, HP component, attack components, HP bar sprite
 * and child tags. Each frame, movement is frozen outside the battle phase.
 */
using UnityEngine;
using System;
using NCMB;
using Photon;

public class GvGAvator : PunBehaviour {

    public enum CHARTYPE
	{
		PLAYER=0,
		CPU=1
	}

    /// <summary>
    /// Both fields are assigned only in OnPhotonInstantiate, and Update depends on them.
    /// </summary>
    GvGTimer gvgTimer;
    Rigidbody2D rigidbody2D;

    public GvGPlayer PlayerInfo { get { return playerInfo; } }
    GvGPlayer playerInfo;

    public bool IsMine { get { return isMine; } }
    /// <summary>
    /// Set only in initBusyo; the local variable of the same name in the KENGOU/GOKUI branch does
    /// not assign this field.
    /// </summary>
    bool isMine;

    void Start() {

	}
	
	void Update() {
        // Runs every frame, so movement unlocks as soon as the timer enters BATTLE and locks again
        // when it leaves it.
        setMovable(gvgTimer.Phase == GvGTimer.PHASE.BATTLE);
	}

    public void setMovable(bool isMovable) {
        // FreezeRotation still lets the body translate, while FreezeAll pins both position and
        // rotation.
        var constraints = isMovable
                    ? RigidbodyConstraints2D.FreezeRotation
                    : RigidbodyConstraints2D.FreezeAll;
		rigidbody2D.constraints = constraints;
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info) {

        Debug.Log("OnPhotonInstantiate");

        gvgTimer = GvGTimer.getInstance();
        rigidbody2D = gameObject.GetComponent<Rigidbody2D>();
        PhotonView pView = this.GetComponent<PhotonView>();

        // Without instantiation data, only the timer and rigidbody are set and the object gets no
        // player info.
        if (pView != null && pView.instantiationData != null) {
            // The positional layout must match the sender exactly, since each slot is cast
            // directly and a mismatch throws InvalidCastException.
            var obj_type = (GvGConsts.OBJTYPE)pView.instantiationData[1];
            switch (obj_type) {
                case GvGConsts.OBJTYPE.BUSYO: {
                        var playerId = (string)pView.instantiationData[0];
                        // General fields follow from index 2 in this order: isCPU, isAttack,
                        // hpNow, stagePlaceId, jinkeiId, kunkouAcm, isSoudaisyo, so the player id
                        // sits at slot 0.
                        var i = 2;
                        var isCPU = (bool)pView.instantiationData[i++];
                        var isAttack = (bool)pView.instantiationData[i++];
                        var hpNow = (int)pView.instantiationData[i++];
                        var stagePlaceId = (int)pView.instantiationData[i++];
                        var stageJinkeiId = (int)pView.instantiationData[i++];
                        var kunkouAcm = (int)pView.instantiationData[i++];
                        var isSoudaisyo = (bool)pView.instantiationData[i++];
                        makeBusyoInstance(playerId, isCPU, isAttack, hpNow, stagePlaceId, stageJinkeiId, kunkouAcm, isSoudaisyo);
                    }
                    break;
                case GvGConsts.OBJTYPE.KENGOU:
                case GvGConsts.OBJTYPE.GOKUI:
                    {
                        // Unlike the general layout, the player id here is read from slot 2 and
                        // the fields continue from slot 3.
                        var i = 2;
                        var playerId = (string)pView.instantiationData[i++];
                        var pos = (Vector2)pView.instantiationData[i++];
                        var heisyu = (string)pView.instantiationData[i++];
                        var kengouId = (int)pView.instantiationData[i++];
                        var duration = (int)pView.instantiationData[i++];
                        var kengouGokuiTurn = (int)pView.instantiationData[i++];
                        var hireWaitTime = (int)pView.instantiationData[i++];
                        var isMine = (bool)pView.instantiationData[i++];
                        playerInfo = GvGDataStore.getInstance().getPlayerInfo(playerId);
                        SakuMaker.initKengouForGvG(gameObject, pos, heisyu, kengouId, duration, kengouGokuiTurn, hireWaitTime, isMine);
                        // A GOKUI gets the same setup as a KENGOU plus its message.
                        if (obj_type == GvGConsts.OBJTYPE.GOKUI) {
                            SakuMaker.initGokuiSakuMessage(gameObject, gameObject, heisyu);
                        }
                    }
                    break;
            }
        }
    }

    void makeBusyoInstance(string playerId, bool isCPU, 
        bool isAttack, int hpNow, int stagePlaceId, int stageJinkeiId, int kunkouAcm, bool isSoudaisyo) {
        var dataStore = GvGDataStore.getInstance();
        var enemyInfo = dataStore.getPlayerInfo(playerId);
        playerInfo = enemyInfo;
        // When the player is not cached, the object is deactivated until the NCMB lookup returns,
        // then either destroyed on error or null result, or reactivated and initialised.
        if (enemyInfo == null) { // ちょっとハック
            gameObject.SetActive(false);
            GvGDataStore.getGvGPlayerFromUserId(playerId, (NCMBException e, NCMBObject obj, GvGPlayer gvgPlayer) => {
                if (e != null || gvgPlayer == null) {
                    Debug.LogError("makeBusyoInstance: player not found " + playerId);
                    Destroy(this.gameObject);
                    return;
                }
                playerInfo = gvgPlayer;
                // In the fetched path the player is added to the lists before initBusyo runs; in
                // the cached path below it is added after.
                dataStore.updateListKassenAllPlayerList(gvgPlayer);
                dataStore.addKassenPlayer(playerInfo);
                this.gameObject.SetActive(true);
                initBusyo(isCPU, isAttack, hpNow, stagePlaceId, stageJinkeiId, kunkouAcm, isSoudaisyo, gvgPlayer);
            });
        } else {
            initBusyo(isCPU, isAttack, hpNow, stagePlaceId, stageJinkeiId, kunkouAcm, isSoudaisyo, enemyInfo);
            dataStore.addKassenPlayer(playerInfo);
        }
    }

    void initBusyo(bool isCPU, bool isAttack, int hpNow, int stagePlaceId, int stageJinkeiId, int kunkouAcm, bool isSoudaisyo, GvGPlayer info) {
        // Status is written to the playerInfo field, which makeBusyoInstance assigns before every
        // call.
        playerInfo.IsAttack = isAttack;
        playerInfo.HPNow = hpNow;
        playerInfo.StagePlaceId = stagePlaceId;
        playerInfo.JinkeiId = stageJinkeiId;
        playerInfo.KunkouAcm = kunkouAcm;
        playerInfo.IsSoudaisyo = isSoudaisyo;

        // Marks the object as the local user's own general in the game scene.
        if (playerInfo.UserId == GvGDataStore.getInstance().MyGvGPlayer.UserId) {
            // マイ侍の登録
            GvGGameScene.getInstance().MyBusyoObject = gameObject;	// 一応キープ
        }

        int busyoId = playerInfo.GvGBusyoId;
        var busyoData = new BusyoInfoGet();
        var heisyu = busyoData.getHeisyu(busyoId);

        GvGPlayerInstance.makeInstance(playerInfo, isCPU, hpNow, stagePlaceId, stageJinkeiId, kunkouAcm, isSoudaisyo, gameObject);
        // Decides ownership from LocalPlayerId, which isMovableInGvG later reads through IsMine.
        isMine = GvGDataStore.getInstance().LocalPlayerId == playerInfo.UserId;

        // 防衛側はここでターゲットチェンジ
        if (!isAttack) {
            SwitchPlayerToEnemy();
        }

        if (isCPU) {
            // CPU-controlled generals get the auto-attack script instead of player input.
            AutoAttack.changeAutoScript(gameObject);
        }

        GvGDataStore.getInstance().updateInKassen(playerInfo.ObjectId, true);

        putComponentForDebug(gameObject);
    }

    /// <summary>
    /// isAttack true converts the unit to player side, false to enemy side. KB and YR move the
    /// attack value between EnemyAttack and PlayerAttack, and other types keep AttackLong but swap
    /// its bullet prefab, arrows for YM.
    /// </summary>
    void replaceAttackObject(GameObject prefab, string ch_type, bool isAttack) {
        if (isAttack) {     //プレイヤー側
            if (ch_type == "KB" || ch_type == "YR") {
                var ea = prefab.GetComponent<EnemyAttack>();
                var pa = prefab.AddComponent<PlayerAttack>();
                pa.attack = ea.attack;
                UnityEngine.Object.Destroy(ea);
            } else {
                AttackLong old = prefab.GetComponent<AttackLong>();
				if (ch_type == "YM") {
					old.bullet=Resources.Load ("Prefabs/Player/PlayerArrow") as GameObject;
				} else {
					old.bullet = Resources.Load("Prefabs/Player/PlayerBullet") as GameObject;
				}                
            }
        } else {
            // Both are looked up before any change so the leftover player-side components can be
            // removed afterwards.
            PlayerAttack pold = prefab.GetComponent<PlayerAttack>();
			AttackLong aold = prefab.GetComponent<AttackLong>();
            if (ch_type == "KB" || ch_type == "YR") {
                var ea = prefab.AddComponent<EnemyAttack>();
                ea.attack = pold.attack;
            } else {
				if (ch_type == "YM") {
					aold.bullet = Resources.Load("Prefabs/Enemy/EnemyArrow") as GameObject;
				} else {
					aold.bullet = Resources.Load("Prefabs/Enemy/EnemyBullet") as GameObject;
				}
				// Clearing aold keeps the AttackLong that was just retargeted from being destroyed
				// below.
				aold = null;
            }

			// Destroy only takes effect after the current frame, so the attack is zeroed first and
			// the removed component carries none in the meantime.
			if(pold != null){
				pold.attack=0f;
				UnityEngine.Object.Destroy(pold);				
			}
            if (aold != null) {
                aold.attack = 0f;
                UnityEngine.Object.Destroy(aold);
            }            
        }

        // 兵種:HP表示 変更
        var oldDetailName = isAttack ? Consts.Name.BusyoDtlEnemy : Consts.Name.BusyoDtlPlayer;
        var detailName = isAttack ? Consts.Name.BusyoDtlPlayer : Consts.Name.BusyoDtlEnemy;
        var detailObj = prefab.transform.Find (oldDetailName).gameObject;
        detailObj.name =detailName;
        var minHpbar=detailObj.transform.Find (Consts.Name.MinHpBar);
        var spSheet = isAttack 
            ? "Prefabs/PostKassen/Sprite/minHpBar2" 
            : "Prefabs/PostKassen/Sprite/minHpBar3";

        // minHpBar2 is used for player side and minHpBar3 for enemy side.
        minHpbar.GetComponent<SpriteRenderer>().sprite = Resources.Load(spSheet, typeof(Sprite)) as Sprite;

        replaceChildObjectToEnemy(prefab, isAttack);
    }

    /// <summary>
    /// Logs which attack components the unit has and their values, with "-" and 0 for absent ones.
    /// </summary>
    static void putComponentForDebug(GameObject prefab) {
        var player_atk = prefab.GetComponent<PlayerAttack>();
        var enemy_atk = prefab.GetComponent<EnemyAttack>();
        var attack_long = prefab.GetComponent<AttackLong>();
        var heisyu = prefab.GetComponent<Heisyu>();

        Debug.Log(String.Format("busyo:{0} {1} {2}\nPlayerAttack: {3} - atk {4}\nEnemyAttack : {5} - atk {6}\nAttackLong  : {7} - atk {8}\n",
            prefab.name, prefab.tag, heisyu.heisyu,
            player_atk != null ? "O" : "-", player_atk != null ? player_atk.attack : 0f,
            enemy_atk != null ? "O" : "-", enemy_atk != null ? enemy_atk.attack : 0f,
            attack_long != null ? "O" : "-", attack_long != null ? attack_long.attack : 0f));
    }

    void replaceChildObjectToEnemy(GameObject prefab, bool isAttack)

    {
        // Only children tagged as player or enemy child are retagged and counted. For example,
        // five children with three carrying either child tag give childQty 3.
        int count = prefab.transform.childCount;

        int childQty = 0;
        for (int i = 0; i < count; i++)
        {
            GameObject headObject = prefab.transform.GetChild(i).gameObject;

            if (headObject.tag == Consts.TAG_PLAYER_CHILD || headObject.tag == Consts.TAG_ENEMY_CHILD)
            {
                headObject.tag = isAttack ? Consts.TAG_PLAYER_CHILD : Consts.TAG_ENEMY_CHILD;
                headObject.layer = LayerMask.NameToLayer( isAttack ? Consts.LAYER_PLAYER : Consts.LAYER_ENEMY);
                childQty++;
            }
        }

        if (isAttack)
        {
            // The count goes to whichever HP component is present on the new side, so
            // SwitchPlayerToEnemy must add it before this runs.
            prefab.GetComponent<PlayerHP>().childQty = childQty;
        }
        else
        {
            prefab.GetComponent<EnemyHP>().childQty = childQty;
        }
    }

    public static object[] getSendingEnemyData(int busyoId) {
        // Wraps the id in a one-element array.
        return new object[] {busyoId};
    }

    public static bool isMovableInGvG(Collider2D collider) {
        var isPlayer = collider.tag == "Player";
        var isEnemy = collider.tag == "Enemy";

        // The debug flag lets any Player-tagged collider move regardless of ownership.
        if (GvGConsts.isDebugMovableBusyoPlayer && isPlayer) {
            return true;
        }

        if (isPlayer || isEnemy) {
            var avater = collider.gameObject.GetComponent<GvGAvator>();
            // Otherwise only Player or Enemy colliders whose GvGAvator belongs to the local player
            // may move.
            return avater != null && avater.IsMine;
        }

        return false;
    }

    /// <summary>
    /// Toggles the side based on the current tag, so despite the name an enemy-tagged unit becomes
    /// player side. Example: tag "Enemy" gives toPlayer true.
    /// </summary>
    public void SwitchPlayerToEnemy(int daimyoId = -1)
    {

        var heisyu = gameObject.GetComponent<Heisyu>().heisyu;
        
        var toPlayer = gameObject.tag != Consts.TAG_PLAYER;
        gameObject.tag = toPlayer ? Consts.TAG_PLAYER : Consts.TAG_ENEMY;
        gameObject.layer = LayerMask.NameToLayer( toPlayer ? Consts.LAYER_PLAYER : Consts.LAYER_ENEMY);

        //コンポネント挿げ替え
        if (toPlayer) {
            // Six HP fields are copied before the old component is destroyed, so life and child
            // state carry over across the switch.
            var existing = gameObject.GetComponent<EnemyHP>();
            var toAdd = gameObject.AddComponent<PlayerHP>();   
            toAdd.initLife = existing.initLife;
            toAdd.life = existing.life;
            toAdd.dfc = existing.dfc;
            toAdd.taisyo = existing.taisyo;
            toAdd.childHP = existing.childHP;
            toAdd.childQty = existing.childQty;
            Destroy(existing);
            replaceAttackObject(gameObject, heisyu, toPlayer);
        } else {
            var existing = gameObject.GetComponent<PlayerHP>();
            var toAdd = gameObject.AddComponent<EnemyHP>();   
            toAdd.initLife = existing.initLife;
            toAdd.life = existing.life;
            toAdd.dfc = existing.dfc;
            toAdd.taisyo = existing.taisyo;
            toAdd.childHP = existing.childHP;
            toAdd.childQty = existing.childQty;
            Destroy(existing);
            replaceAttackObject(gameObject, heisyu, toPlayer);
        }
        
        // playerInfoに侍のステータスを保存
        if (daimyoId != -1) {
            var info = this.playerInfo;
            info.GvGDaimyoId = daimyoId;
            info.IsAttack = toPlayer;
            info.KassenDoumeiDaimyoId = 0;

            var myInfo = GvGDataStore.getInstance().MyGvGPlayer;
            if (myInfo.UserId == info.UserId) {
                myInfo.GvGDaimyoId = daimyoId;
                myInfo.IsAttack = toPlayer;
                myInfo.KassenDoumeiDaimyoId = 0;
            }
        }
    }   

}
