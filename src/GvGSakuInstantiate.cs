/*
 * Configures a saku object as Photon creates it on each client, from the view's instantiation
 * data. It positions the RectTransform, works out whether the local player sent it, and copies the
 * values into a SakuCollider when present, otherwise into a SakuMaker. For a YOUHEI saku it also
 * plays sounds, sets the unit's life, and on the non-attacking side turns the unit into an enemy.
 */
using UnityEngine;

public class GvGSakuInstantiate : Photon.PunBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		Debug.Log("OnPhotonInstantiate");
		// Without instantiation data nothing is configured and the object keeps its prefab values.
		if (this.photonView!=null && this.photonView.instantiationData!=null) {
			GameObject instance = this.gameObject;

			// Each slot is unboxed to an exact type, so the array must hold these eleven values in
			// this order and these types; slot 0 is unboxed as long before the ulong conversion,
			// since unboxing a boxed long directly to ulong throws.
			ulong playerId       = (ulong)(long)this.photonView.instantiationData[0];
			int   sakuId         = (int  )this.photonView.instantiationData[1];
			int   sakuEffect     = (int  )this.photonView.instantiationData[2];
			Vector2 vect         = (Vector2)this.photonView.instantiationData[3];
			string sakuHeisyu    = (string)this.photonView.instantiationData[4];
			float  sakuHeiSts    = (float)this.photonView.instantiationData[5];
			int    sakuBusyoId   = (int)this.photonView.instantiationData[6];
			float  sakuBusyoSpeed = (float)this.photonView.instantiationData[7];
			string kengouCd      = (string)this.photonView.instantiationData[8];
			int    kengouQty     = (int)this.photonView.instantiationData[9];
			bool  isGvGAttack    = (bool)this.photonView.instantiationData[10];

			Debug.Log("OnPhotonInstantiate pos:" + vect.ToString());
			Debug.Log("PlayerID: local:" + PhotonNetwork.player.ID + "  remote:" + playerId);

			RectTransform rect = instance.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(vect.x, vect.y);

			// The sender id is truncated to int before it is compared with the local Photon player
			// ID.
			bool isMineInGvG = ( PhotonNetwork.player.ID == (int)playerId );
			Debug.Log("isMineInGvG:"+isMineInGvG);

			// A SakuCollider receives only id, effect and the two flags; otherwise the object must
			// carry a SakuMaker, which gets the full set of values.
			var coll = instance.GetComponent<SakuCollider>();
			if (coll!=null) {
				coll.sakuId = sakuId;
				coll.sakuEffect = sakuEffect;

				coll.isMineInGvG = isMineInGvG;
				coll.isGvGAttack = isGvGAttack;
			} else {
				var maker = instance.GetComponent<SakuMaker>();

				maker.sakuId = sakuId;
				maker.sakuEffect = sakuEffect;
				maker.vect = vect;
				maker.sakuHeisyu = sakuHeisyu;
				maker.sakuHeiSts = sakuHeiSts;
				maker.sakuBusyoId = sakuBusyoId;
				maker.sakuBusyoSpeed = sakuBusyoSpeed;
				maker.kengouCd = kengouCd;
				maker.kengouQty = kengouQty;

				maker.isMineInGvG = isMineInGvG;
				maker.isGvGAttack = isGvGAttack;

				// For YOUHEI the effect value serves as the unit's life, on both its PlayerHP and
				// its HP bar's initLife.
				if (sakuId == (int)GvGConsts.Saku.YOUHEI) {
					AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
					audioSources[5].Play();
					audioSources[6].Play();

					Transform busyobar = instance.transform.Find("BusyoDtlPlayer").transform.Find("MinHpBar");

					instance.GetComponent<PlayerHP>().life = sakuEffect;
					busyobar.GetComponent<BusyoHPBar>().initLife = sakuEffect;

					// When not attacking, the unit becomes an enemy: PlayerHP is swapped for
					// EnemyHP with the same life and the tag, layer and bar colour change;
					// Object.Destroy is deferred to frame end, so both HP components exist
					// briefly.
					if (!isGvGAttack) {
						Object.Destroy(instance.GetComponent<PlayerHP>());
						instance.AddComponent<EnemyHP>().life = sakuEffect;
						instance.tag = "Enemy";
						instance.layer = LayerMask.NameToLayer("EnemyNoColl");
						GvGPlayerInstance.replaceHPBarColorToEnemy(instance);
					}
				}
			}
		}
	}
}
