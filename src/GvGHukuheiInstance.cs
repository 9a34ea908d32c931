/*
 * Sets up a network-spawned hukuhei unit from its Photon instantiation data, and freezes or frees
 * its body by game phase. OnPhotonInstantiate reads element 0 as the TypeHukuhei and element 1 as
 * the owner's user id, then attaches a GvGPlayerInfo with that owner's record. It then calls one
 * init method per type; each reads on from index 2 in its own fixed order, so the sender must pack
 * the array in exactly that layout. In GvG kassen, Update applies the timer's movable phase to the
 * Rigidbody2D every frame.
 */
using UnityEngine;

public class GvGHukuheiInstance : Photon.PunBehaviour
{
	/// <summary>
	/// Stays null outside GvG kassen, which leaves Update's constraint syncing off.
	/// </summary>
	GvGTimer gvgTimer = null;

	Rigidbody2D rigidbody2D;

	private void Start() {
		if(AppUtil.isInGvGKassen()) {
			gvgTimer = GvGTimer.getInstance();
			rigidbody2D = this.gameObject.GetComponent<Rigidbody2D>();
		}
	}
	
	private void Update() {
		if (gvgTimer != null) {
			setMovable(gvgTimer.isMovableBusyoPhase());
		}
	}

	/// <summary>
	/// Movable keeps only rotation frozen; otherwise movement and rotation are both frozen. Relies
	/// on rigidbody2D, which Start only looks up in GvG kassen.
	/// </summary>
	public void setMovable(bool isMovable)
	{
		RigidbodyConstraints2D constraints;
		if (isMovable) {
			constraints = RigidbodyConstraints2D.FreezeRotation;
		} else {
			constraints = RigidbodyConstraints2D.FreezeAll;
		}
		rigidbody2D.constraints = constraints;
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		Debug.Log("OnPhotonInstantiate");
		
		if(photonView!=null && photonView.instantiationData !=null){
			GameObject go = this.gameObject;
			// The object is named hukuhei whatever its type.
			go.name = "hukuhei";

			int index=0;

			// Element 0 must arrive as a boxed int; it is unboxed first and then converted to the
			// enum.
			SakuMaker.TypeHukuhei type = (SakuMaker.TypeHukuhei)((int)photonView.instantiationData[index++]);
            string ownerUserId = (string)photonView.instantiationData[index++];
            var ownerGvgPlayer = GvGDataStore.getInstance().getPlayerInfo(ownerUserId);

            var gvgPlayerInfo = this.gameObject.AddComponent<GvGPlayerInfo>();
            gvgPlayerInfo.PlayerInfo = ownerGvgPlayer;

			// A type not listed below gets only the name and player info.
			switch(type)
			{
			    case SakuMaker.TypeHukuhei.Hukuhei:

					initHukuhei();

					break;

                case SakuMaker.TypeHukuhei.TeppouYouhei:

					initTeppouYouhei();

					break;

                // Both Rouraku types share one init, which branches on the type itself.
                case SakuMaker.TypeHukuhei.SenpouRourakuPlayer:

		        case SakuMaker.TypeHukuhei.SenpouRourakuEnemy:

					initSenpouRouraku(type);

					break;
			}
			
		}
		
	}

	private void initHukuhei()
	{
		// Layout from index 2: isPlayer, scaleX, scaleY, busyoId, yari, defaultSpeed. Unboxing
		// needs these exact types, so an int sent where a float is read throws
		// InvalidCastException.
		int index=2;

		bool isPlayer 			= (bool)photonView.instantiationData[index++];
		float scaleX            = (float)photonView.instantiationData[index++];
		float scaleY            = (float)photonView.instantiationData[index++];
		
		string busyoId          = (string)photonView.instantiationData[index++];
		int yari                = (int)photonView.instantiationData[index++];
		Vector2 defaultSpeed    = (Vector2)photonView.instantiationData[index++];
		SakuMaker.initHukuheiAfter(this.gameObject, isPlayer ? Consts.TAG_PLAYER : Consts.TAG_ENEMY, scaleX, scaleY, 
		                           busyoId, yari, defaultSpeed);
	}

	private void initTeppouYouhei()
	{

		// Same start index as initHukuhei but a different order: scaleX, scaleY, then isPlayer.
		int index=2;
		
		float scaleX            = (float)photonView.instantiationData[index++];
		float scaleY            = (float)photonView.instantiationData[index++];
		bool isPlayer           = (bool)photonView.instantiationData[index++];
		SakuMaker.initTeppouYohei( this.gameObject, scaleX, scaleY, isPlayer );
		
	}

    private void initSenpouRouraku(SakuMaker.TypeHukuhei type)
    {
        // Layout from index 2: busyoId, daimyoId, defaultSpeed, then the four floats lifePoint,
        // dfcPoint, atk and atkAdd.
        int index=2;

        string busyoId          = (string)photonView.instantiationData[index++];
        string daimyoId         = (string)photonView.instantiationData[index++];
        
        Vector2 defaultSpeed    = (Vector2)photonView.instantiationData[index++];

        float lifePoint         = (float)photonView.instantiationData[index++];
        float dfcPoint         = (float)photonView.instantiationData[index++];
        float atk           = (float)photonView.instantiationData[index++];
        float atkAdd           = (float)photonView.instantiationData[index++];

        print("initSenpouRouraku: type = " + type.ToString() + " busyoId:" + busyoId);

        // SenpouRourakuEnemy goes to betrayEnemyAfter, and SenpouRourakuPlayer falls to the else
        // branch.
        if (type == SakuMaker.TypeHukuhei.SenpouRourakuEnemy) {
            SenpouBetray.betrayEnemyAfter(this.gameObject, busyoId, daimyoId, defaultSpeed, lifePoint, dfcPoint, atk, atkAdd);
        } else {
            SenpouBetray.betrayPlayerAfter(this.gameObject, busyoId, daimyoId, defaultSpeed, lifePoint, dfcPoint, atk, atkAdd);
        }
    }




	
}
