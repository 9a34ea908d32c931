/*
 * Sets up a network-spawned Shiro or Toride object from its Photon instantiation data and keeps
 * its life matched across clients. Element 0 picks the TYPE, and the matching make method reads
 * the rest from index 1, setting EnemyHP, AttackLongBuilding and HP bar values. A non-master
 * client then calls requestShiroLife on the master, which sends its current EnemyHP life to every
 * other client through notifyShiroLife. ObjectId stays null until a make method runs.
 */
using System;
using UnityEngine;


public class GvGShiroInstance:Photon.PunBehaviour
{
	public enum TYPE {
		//城
		Shiro=0,
		// とりで
		Toride
	}
	private string objectId;
	private TYPE type;

	public string ObjectId {
		get { return objectId; }
	}
	public TYPE Type {
		get { return type; }
	}
	private void Start() {
	}
	
	private void Update() {
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		Debug.Log("OnPhotonInstantiate");

		if(photonView!=null && photonView.instantiationData !=null){


			int index=0;

			// Element 0 must be a boxed int. A value matching neither case leaves the object
			// unconfigured.
			this.type = (TYPE)((int)photonView.instantiationData[index++]);

			switch(this.type)
			{

			    case TYPE.Shiro:
					// 城
					this.makeShiroAfter(this.gameObject);
					break;

                case TYPE.Toride:

					// 砦

					this.makeTorideAfter(this.gameObject);
					break;

			}

		}

	}


	public void makeShiroAfter(GameObject shiroObj){


		// Shiro layout from index 1: life, attack, dfc, stageId, missionId, objectId.
		int index=1;

		int life             = (int)photonView.instantiationData[index++];
		int attack           = (int)photonView.instantiationData[index++];
		int dfc              = (int)photonView.instantiationData[index++];
		int stageId          = (int)photonView.instantiationData[index++];
		int missionId        = (int)photonView.instantiationData[index++];

		this.objectId        = (string)photonView.instantiationData[index++];


		// The Shiro is always placed at the world origin, at a fixed 2 by 1.5 scale.
		shiroObj.transform.localScale = new Vector2 (2f, 1.5f);
		shiroObj.transform.position=new Vector2(0f,0f);

		shiroObj.name="shiro";

		string fileName = "";

        // langId 2 and 3 each pick their own detail prefab; any other value uses the default one.
        int langId = AppUtil.getLangId();

		// 言語設定で該当するファイル名を取得する
		if (langId == 2)
        {
            fileName = "Prefabs/BusyoDtl/BusyoDtlEnemyEng";
        }
        else if (langId == 3)
        {
            fileName = "Prefabs/BusyoDtl/BusyoDtlEnemySChn";
        } else {
            fileName = "Prefabs/BusyoDtl/BusyoDtlEnemy";
        }

		GameObject _busyoInfo = UnityEngine.Object.Instantiate (Resources.Load (fileName)) as GameObject;
		_busyoInfo.transform.SetParent(shiroObj.transform);
		_busyoInfo.transform.localPosition=new Vector3(0.0f,5f,0.0f);
		_busyoInfo.transform.localScale = new Vector3 (2.0f, 2.5f, 0.0f);
		_busyoInfo.name="BusyoDtlEnemy";

		Stage stageDataStore = new Stage();

		// The label shows the stage name for missionId and stageId in the current language.
		string name = stageDataStore.getStageName( missionId, stageId, langId );

		_busyoInfo.transform.Find("NameLabel").GetComponent<TextMesh>().text = name;


		//ステータス設定
		string path = GvGMenuNaisei.getShiroPrefabPath (life);
		shiroObj.GetComponent<SpriteRenderer> ().sprite = Resources.Load (path, typeof(Sprite)) as Sprite;
		// initLife and life both start at the sent value. On a non-master client, life is later
		// overwritten when notifyShiroLife arrives.
		shiroObj.GetComponent<EnemyHP> ().initLife = life;
		shiroObj.GetComponent<EnemyHP> ().life = life;
		_busyoInfo.transform.Find("MinHpBar").GetComponent<BusyoHPBar>().initLife = life;
		shiroObj.GetComponent<EnemyHP> ().dfc = dfc;
		shiroObj.GetComponent<AttackLongBuilding>().attack = attack;
		AudioController.addComponentMoveAttack (shiroObj, "TP");


		// The master holds the life value being shared, so only other clients ask for it.
		if (!PhotonNetwork.isMasterClient) {
			// マスタークライアント以外の場合
			photonView.RPC("requestShiroLife", PhotonTargets.MasterClient);
		}
	}


	public void makeTorideAfter(GameObject torideObj){

		// Toride layout from index 1: toridePos, life, attack, dfc, name, objectId.
		int index=1;

		int toridePos        = (int)photonView.instantiationData[index++];

		int life             = (int)photonView.instantiationData[index++];
		int attack           = (int)photonView.instantiationData[index++];
		int dfc              = (int)photonView.instantiationData[index++];
		string name          = (string)photonView.instantiationData[index++];

		this.objectId        = (string)photonView.instantiationData[index++];


		torideObj.transform.localScale = new Vector2 (3f, 3f);

		setPlayerObjectOnMap (toridePos, torideObj);

		torideObj.name="toride";


		//ステータス設定
		string path = GvGMenuNaiseiSlot.getToridePrefabPath (life);
		torideObj.GetComponent<SpriteRenderer> ().sprite = Resources.Load (path, typeof(Sprite)) as Sprite;

		Transform enemyBar = torideObj.transform.Find ("BusyoDtlEnemy");

		torideObj.GetComponent<EnemyHP> ().initLife = life;
		torideObj.GetComponent<EnemyHP> ().life = life;
		torideObj.transform.Find ("BusyoDtlEnemy").transform.Find ("MinHpBar").GetComponent<BusyoHPBar> ().initLife = life;
		torideObj.GetComponent<EnemyHP> ().dfc = dfc;
		torideObj.GetComponent<AttackLongBuilding>().attack = attack;
		AudioController.addComponentMoveAttack (torideObj, "TP");

		torideObj.transform.Find("BusyoDtlEnemy").transform.Find("NameLabel").GetComponent<TextMesh>().text = name;

		if (!PhotonNetwork.isMasterClient) {
			// マスタークライアント以外の場合
			photonView.RPC("requestShiroLife", PhotonTargets.MasterClient);
		}

	}

    /// <summary>
    /// These values only build listToridePos. Static initializers run in textual order, so they
    /// must stay above the array.
    /// </summary>
    private static float offsetX = 0f;
    private static float offsetY = 0f;
    private static float toridePx = 15f;
    private static float toridePy = 8f;
    /// <summary>
    /// Twelve slots on a 15 by 8 grid. Slots 1 to 8 ring the origin, and slots 9 to 12 sit two
    /// steps out on each axis. For example, slot 1 is (-15, 8) and slot 12 is (0, -16).
    /// </summary>
    private static Vector2[] listToridePos = 
    {
        new Vector2(offsetX + toridePx * -1, offsetY + toridePy * 1),
        new Vector2(offsetX + toridePx * 0, offsetY + toridePy * 1),
        new Vector2(offsetX + toridePx * 1, offsetY + toridePy * 1),
        new Vector2(offsetX + toridePx * -1, offsetY + toridePy * 0),
        new Vector2(offsetX + toridePx * 1, offsetY + toridePy * 0),
        new Vector2(offsetX + toridePx * -1, offsetY + toridePy * -1),
        new Vector2(offsetX + toridePx * 0, offsetY + toridePy * -1),
        new Vector2(offsetX + toridePx * 1, offsetY + toridePy * -1),
        new Vector2(offsetX + toridePx * -2, offsetY + toridePy * 0),
        new Vector2(offsetX + toridePx * 0, offsetY + toridePy * 2),
        new Vector2(offsetX + toridePx * 2, offsetY + toridePy * 0),
        new Vector2(offsetX + toridePx * 0, offsetY + toridePy * -2)
    };

	/// <summary>
	/// torideId is 1-based; anything outside 1 to 12 uses slot 1, so both 0 and 13 land at (-15,
	/// 8).
	/// </summary>
	public static void setPlayerObjectOnMap(int torideId, GameObject obj)
	{
        if (torideId < 1 || 12 < torideId)
        {
            torideId = 1;
        }
        obj.transform.position = listToridePos[torideId-1];
	}



	
	#region マスタークライアント以外から呼び出される


	//マスタークライアントに対して、城/砦のライフを要求する。
	[PunRPC]
	public void requestShiroLife()
	{

		// Runs on the master. The reply goes to PhotonTargets.Others, so every non-master client
		// receives it, not only the one that asked.
		float life=this.gameObject.GetComponent<EnemyHP> ().life;

		photonView.RPC("notifyShiroLife", PhotonTargets.Others, life);

	}

	#endregion

	#region マスタークライアント以外で呼び出される


	//城/砦のライフを通知する。
	[PunRPC]
	public void notifyShiroLife(float life){

		//城/砦のライフを更新する。
		Debug.Log ("notifyShiroLife:" + this.gameObject.name  +" = " + life);

		// Only life is updated; initLife and the HP bar keep their instantiation values.
		this.gameObject.GetComponent<EnemyHP> ().life = life;
	}

	#endregion
}
