/*
 * Makes a building fire at the nearest object that carries the opposing tag. Start picks the
 * target tag and runs a first search. Update counts down the cooldown, searches again when the
 * target is gone, and measures the distance to it. When the target is within DisTarget and no
 * cooldown is running, it gets an angle from GetAim and spawns a bullet through Attack. In GvG
 * only the master client runs this during the movable phase, and it sends each shot to other
 * clients through GvGSceneRPC.fireBulletForBuilding.
 */
using UnityEngine;

public class AttackLongBuilding : MonoBehaviour
{
    string targetTag;  //ターゲットのタグ
    public float Dis = 0.0f; //タ一ゲットとの距離
    public GameObject nearObj;  //一番近いオブジェクト
    private bool isGvG;
    private GvGTimer gvgTimer;
    public float coolTime;  //クールタイムにかける変数
    public bool fireFlg = false;  //攻撃発動中判定に使う変数
    public float fireCoolTime = 0.0f;  //クールタイム
    public float DisTarget = 0.0f;  //ターゲットとの距離
    public float aim;  //敵の位置
    public GameObject bullet;  //呼び出すオブジェクト
    public float attack;  //攻撃力
    public AudioSource audioSourceBattle;
    private float intervalSearch = 0.0f;
    private float intervalSearchMax = 0.5f;

    // オブジェクト生成（うごかないw)
    void Start()
    {
        if (AppUtil.isInGvGKassen())
        {
            isGvG = true;
            gvgTimer = GvGTimer.getInstance();
        }
        //Tagを判定し、ターゲットを決める
        if (this.tag == "Player")
        {
            // A Player building targets Enemy; any other tag, not only Enemy, targets Player.
            targetTag = "Enemy";
        }
        else
        {
            targetTag = "Player";
        }
        // These fixed values overwrite whatever the inspector set.
        DisTarget = 50;
        coolTime = 3.0f;
        //距離の比較（一番近いオブジェクトを決める）
        nearObj = serchTagOnLine(this.gameObject, targetTag);
    }

    // 毎フレームの攻撃処理
    void Update()
    {
        // 合戦ではマスターが撃ち、他のクライアントには fireBulletForBuilding で同じ弾を出させる
        if (gvgTimer != null && (!PhotonNetwork.isMasterClient || !gvgTimer.isMovableBusyoPhase())) {
            // Outside GvG, gvgTimer stays null, so this gate never applies.
            return;
        }
        if (fireFlg == true)
        {
            // fireCoolTime starts at 0, so the first cooldown ends on the next frame; after that
            // each cooldown lasts coolTime, 3 s.
            fireCoolTime -= Time.deltaTime;
            if (fireCoolTime <= 0.0f)
            {
                fireCoolTime = coolTime;
                fireFlg = false;
            }
        }

        //全滅してたらもう一度呼び出す
        if (nearObj == null)
        {
            // If no target exists, Dis keeps its old value, but the null check below still blocks
            // firing.
            nearObj = serchTagOnLine(this.gameObject, targetTag);
        }
        else
        {
            Dis = Vector3.Distance(this.gameObject.transform.position, nearObj.transform.position);
        }

        if (Dis <= DisTarget && !fireFlg)
        {
            if (nearObj != null)
            {
                fireFlg = true;
                aim = GetAim(this.transform.position, nearObj.transform.position);
                Attack(this.transform.position, this.transform.rotation, aim);
                if (isGvG)
                {
                    
                    // Only others receive this because the master already spawned its bullet;
                    // receivers call Attack directly and skip the range and cooldown checks.
                    GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.fireBulletForBuilding, 
                        PhotonTargets.Others, GetComponent<PhotonView>().viewID, this.transform.position, this.transform.rotation, aim);
                }
            }
        }
    }

    //ターゲットへの角度（度）を求める
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        // Only x and y count; z is dropped. Example: from (0,0) to (1,1), Atan2(1,1) gives 45
        // degrees.
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    public void Attack(Vector3 position, Quaternion rotation, float aim)
    {

        Bullet bul = null;

        GameObject obj = Instantiate(bullet, position, rotation);
        bul = obj.GetComponent<Bullet>();
        if (bul != null)
        {
            bul.attack = attack;
            bul.tag = this.tag;
            bul.myHeisyu = "TP"; // 弾呼び出しでセット
            bul.parent = this.gameObject.transform;
            bul.aim = aim;
            // The sound plays on the second AudioSource, and only when there are at least two.
            AudioSource[] audioSources = GetComponents<AudioSource>();
            if (audioSources.Length > 1)
            {
                audioSourceBattle = audioSources[1];
                audioSourceBattle.Play();  //Audioを鳴らす
            }
        }
    }

    //一番近いターゲットを探して返す
    GameObject serchTagOnLine(GameObject nowObj, string targetTag)
    {
        float tmp = 0.0f;
        float distance = 0.0f;
        GameObject obj = null;
        if (PlayerInstance.isDebugEnableOptimizeHoming)
        {
            // With this flag on, a full search runs at most once per 0.5 s, and subtracting keeps
            // the leftover time; between searches an existing nearObj is returned.
            intervalSearch += Time.deltaTime;
            if (intervalSearch >= intervalSearchMax)
            {
                intervalSearch -= intervalSearchMax;
            } else
            {
                if (nearObj != null) { 
                    return nearObj;
                }
            }
        }
        foreach (GameObject o in GameObject.FindGameObjectsWithTag(targetTag))
        {
            tmp = Vector3.Distance(o.transform.position, nowObj.transform.position);

            // A distance of 0 means no candidate yet, so the first object is always taken;
            // distances 10, 4 and 7 pick the 4. Dis is updated along the way, and with no tagged
            // objects the result is null.
            if (distance == 0 || distance > tmp)
            {
                distance = tmp;
                Dis = distance;
                obj = o;
            }
        }
        return obj;
    }
}
