/*
 * Sets up GvG battle units. makeInstance fills an existing unit object from a GvGPlayer record,
 * while makeEngunInstance creates a reinforcement unit from a prefab and raw stats. Both take the
 * same path: swap in the commander's animation and tactic data, attach the name and HP-bar panel,
 * place the unit, and set attack, defence and speed by troop type. They then spawn follower
 * soldiers in columns of five behind the leader, fold the followers' strength into the leader's
 * components, and finish with initExtension. Start positions come from three static tables, which
 * getInitPosition combines as a camp position plus a formation offset, mirrored for camps on the
 * right.
 */
using System.Collections;

using UnityEngine;

using PreviewLabs;

//
// 参考:PlayerInstance
//
public class GvGPlayerInstance
{
	//
	// オプション: 天候による効果を抑止します。
	//
	public static bool isDebugDisableWeatherHandling = true;
	
	//
	// オプション: コライダーの差し替えを行います。
	//
	public static bool isDebugEnableReplaceCollider = true;
	public static float replaceBoxColliderSizeX = 1.5f;
	public static float replaceBoxColliderSizeY = 1.5f;
	
	//
	// オプション: 追尾機能の抑止を行います。
	//
	public static bool isDebugEnableOptimizeHoming = true;
	
	/// <summary>
	/// C# runs static field initializers in textual order, so left and right read radius only
	/// because it is declared above them. Moving them above it would leave both at 0. The two
	/// outermost camps sit at x = -100 and x = 100.
	/// </summary>
	static float radius = 100.0f;
	static float left = -radius;
	static float right = radius;
	
	// [ 設定領域 ] -----
	
	// オフセット
	static float offsetPosX = 5.2f;
	static float offsetPosY = 4.5f;
	/// <summary>
	/// Derived spacing for the camp table: one camp row is 9 units (4.5 * 2) and one camp column is
	/// 26 units (5.2 * 5). The same textual-order rule applies to these two fields.
	/// </summary>
	static float offsetY = offsetPosY * 2f;
	static float offsetX = offsetPosX * 5f;
	
	/// <summary>
	/// 各陣の位置
	/// </summary>
	static Vector2[]	listPlace = {
		// 本陣 [中央]
		new Vector2( 0f     , offsetY * 0  ), //本陣
		
		// 1マス目 [中央]
		new Vector2( left   , offsetY * 0  ), //1行目
		new Vector2( right  , offsetY * 0  ), //2行目
		
		// 2マス目 [右]
		new Vector2( left  + offsetX , offsetY *  1 ), //0行目
		new Vector2( right - offsetX , offsetY *  1 ), //1行目

		// 2マス目 [左]
		new Vector2( left  + offsetX , offsetY * -1), //0行目
		new Vector2( right - offsetX , offsetY * -1), //1行目

		// 3マス目 [右]
		new Vector2( left  + offsetX*2 , offsetY *  1 ), //0行目
		new Vector2( right - offsetX*2 , offsetY *  1 ), //1行目

		// 3マス目 [左]
		new Vector2( left  + offsetX*2 , offsetY * -1), //0行目
		new Vector2( right - offsetX*2 , offsetY * -1), //1行目
	};
	
	//
	// 各陣形によって、陣外の位置を完全に制御します。
	//
	
	// 陣形オフセット
	static Vector2[]	listOffset = {
		//陣形1
		new Vector2( offsetPosX*0,   offsetPosY*0 ), //陣外
		new Vector2( offsetPosX*1,   offsetPosY*0 ), //陣外 前
		new Vector2( offsetPosX*-1,   offsetPosY*0 ), //陣外 前
		new Vector2( offsetPosX*2,   offsetPosY*0 ), //陣外 前
		new Vector2( offsetPosX*0,   offsetPosY*-1 ), //中列左
		new Vector2( offsetPosX*1,   offsetPosY*-1 ), //中列右
		new Vector2( offsetPosX*-1,   offsetPosY*-1 ), //中列左
		new Vector2( offsetPosX*2,   offsetPosY*-1 ), //中列右 前
		new Vector2( offsetPosX*-2,   offsetPosY*-1 ), //中列左 前
		new Vector2( offsetPosX*0,   offsetPosY*1 ), //後列左
		new Vector2( offsetPosX*1,   offsetPosY*1 ), //後列右
		new Vector2( offsetPosX*-1,   offsetPosY*1 ), //後列左
		new Vector2( offsetPosX*2,   offsetPosY*1 ), //後列右 前
		new Vector2( offsetPosX*-2,   offsetPosY*1 ), //後列左 前
		new Vector2( offsetPosX*0,   offsetPosY*-2 ), //後列左
		new Vector2( offsetPosX*1,   offsetPosY*-2 ), //後列右
		new Vector2( offsetPosX*-1,   offsetPosY*-2 ), //後列左
		new Vector2( offsetPosX*2,   offsetPosY*-2 ), //後列右 前
		new Vector2( offsetPosX*-2,   offsetPosY*-2 ), //後列左 前
		new Vector2( offsetPosX*0,   offsetPosY*2 ), //後列左
		new Vector2( offsetPosX*1,   offsetPosY*2 ), //後列右
		new Vector2( offsetPosX*-1,   offsetPosY*2 ), //後列左
		new Vector2( offsetPosX*2,   offsetPosY*2 ), //後列右 前
		new Vector2( offsetPosX*-2,   offsetPosY*2 ), //後列左 前
		new Vector2( offsetPosX*-2,   0 ), //後列左
	};
	
	// オフセット
	static float offsetPosX2 = 4.0f;
	/// <summary>
	/// Spacing of the home-camp formation grid. With 4-unit steps, x takes the values -12, -4, 4
	/// and 12, and y runs from -16 to 16.
	/// </summary>
	static float offsetPosY2 = 4.0f;
	
	// 陣形オフセット
	static Vector2[]	listOffsetDefence = {
		new Vector2( offsetPosX2*-3,   offsetPosY2*-3 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*-3 ), //陣内左 中
		new Vector2( offsetPosX2*1,   offsetPosY2*-3 ), //陣内左
		new Vector2( offsetPosX2*3,   offsetPosY2*-3 ), //陣内右 
		new Vector2( offsetPosX2*-3,   offsetPosY2*-1 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*-1 ), //陣内左
		new Vector2( offsetPosX2* 1,   offsetPosY2*-1 ), //陣内左 中
		new Vector2( offsetPosX2*3,   offsetPosY2*-1 ), //陣内右
		new Vector2( offsetPosX2*-3,   offsetPosY2*1 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*1 ), //陣内左 中
		new Vector2( offsetPosX2*1,   offsetPosY2*1 ), //陣内左
		new Vector2( offsetPosX2*3,   offsetPosY2*1 ), //陣内右 
		new Vector2( offsetPosX2*-3,   offsetPosY2*3 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*3 ), //陣内左 中
		new Vector2( offsetPosX2*1,   offsetPosY2*3 ), //陣内左
		new Vector2( offsetPosX2*3,   offsetPosY2*3 ), //陣内右
		new Vector2( offsetPosX2*-3,   offsetPosY2*-4 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*-4 ), //陣内左
		new Vector2( offsetPosX2*0,   offsetPosY2*-4 ), //陣内左
		new Vector2( offsetPosX2*1,   offsetPosY2*-4 ), //陣内左
		new Vector2( offsetPosX2*3,   offsetPosY2*-4 ), //陣内右
		new Vector2( offsetPosX2*-3,   offsetPosY2*4 ), //陣内左
		new Vector2( offsetPosX2*-1,   offsetPosY2*4 ), //陣内左
		new Vector2( offsetPosX2*1,   offsetPosY2*4 ), //陣内左
		new Vector2( offsetPosX2*0,   offsetPosY2*0 ), //陣内左
	};
	
	
	// ---------------------------------------------
	
	private static int getParamWithRatio(int param, float ratio)
	{
		// Scales a stat and floors the result, but never returns less than 1. For example, 25 *
		// 0.5 = 12.5 gives 12, and 7 * 0.1 = 0.7 is raised to 1, so a unit can never drop to zero
		// in that stat.
		float value = param * ratio;
		if (value < 1f)
		{
			value = 1f;
		}
		return Mathf.FloorToInt(value);
	}
	
	/// <summary>
	/// Configures the given object in place rather than instantiating it, and returns the unit's
	/// total HP: the leader's HP plus childHP times the number of followers. stagePlaceId and
	/// stageJinkeiId select the start position through getInitPosition, and kunkouAcm decides the
	/// rank and therefore how much follower HP is allowed.
	/// </summary>
	public static int makeInstance(GvGPlayer gvgPlayer, bool isCPU, int playerHpNow, int stagePlaceId, int stageJinkeiId, int kunkouAcm, bool playerIsSoudaisyo, GameObject prefab)
	{
		int busyoId = gvgPlayer.GvGBusyoId;
		
		// 天候による補正値（現在は適用していません）
		float kbSpdRatio = 0f;
		// All four weather ratios are 0, so none of the adjustment branches below run and atk, dfc
		// and spd pass through unchanged. Setting one to a non-zero value activates its branch
		// through getParamWithRatio.
		float longDfcRatio = 0f;
		float longAtkRatio = 0f;
		float downRatio = 0f;
		
		prefab.name = busyoId.ToString();
		
		int hpNow = playerHpNow;
		// The leader's own HP is capped at the record's base HP. Any current HP above that is
		// treated as follower HP further down.
		int hp = Mathf.Min(hpNow, gvgPlayer.HP);
		int atk = gvgPlayer.ATK;
		int dfc = gvgPlayer.DFC;
		int spd = gvgPlayer.SPD;
		string userName = gvgPlayer.UserName;
		if (isCPU)
		{
			userName = "*" + userName;
		}
		
		StatusGet statusGet = new StatusGet();
		ArrayList senpouArray = statusGet.getSenpou(busyoId, false, gvgPlayer.SenpouLv);
		
		BusyoInfoGet busyoInfoGet = new BusyoInfoGet();
		string heisyu = busyoInfoGet.getHeisyu(busyoId);
		// Ranged troop types TP and YM lose their melee attack component here. Their damage comes
		// from AttackLong instead.
		if (heisyu == "TP" || heisyu == "YM")
		{
			Object.Destroy(prefab.GetComponent<PlayerAttack>());
		}
		
		if (kbSpdRatio != 0f)
		{
			if (heisyu == "KB")
			{
				spd = getParamWithRatio(spd, kbSpdRatio);
			}
		}
		else if (longDfcRatio != 0f)
		{
			if (heisyu == "TP" || heisyu == "YM")
			{
				dfc = getParamWithRatio(dfc, longDfcRatio);
			}
		}
		
		if (longAtkRatio != 0f)
		{
			if (heisyu == "TP" || heisyu == "YM")
			{
				atk = getParamWithRatio(atk, longAtkRatio);
			}
		}
		else if (downRatio != 0f)
		{
			spd = getParamWithRatio(spd, 0.5f);
			if (heisyu == "TP" || heisyu == "YM")
			{
				atk = getParamWithRatio(atk, downRatio);
			}
			else if (heisyu == "KB")
			{
				dfc = getParamWithRatio(dfc, downRatio);
			}
		}
		
		int soudaisyoId = playerIsSoudaisyo ? busyoId : -1;
		int totalHp = 0;
		int langId = AppUtil.getLangId();
		
		// The detail panel must exist before the HP bar lookup below, because MinHpBar is found
		// inside the returned object.
		replaceAnimationBusyo(busyoId, prefab);
		initSenpou(langId, busyoId, senpouArray, prefab);
		
		GameObject detailObj = initBusyoDetailInfo(langId, userName, prefab);
		initPosition(stagePlaceId, stageJinkeiId, prefab);
		
		var hpBar = detailObj.transform.Find("MinHpBar").gameObject;
		// initLife is the full base HP while life is the capped current HP. A unit entering with
		// reduced HP therefore starts with a partly drained bar.
		hpBar.GetComponent<BusyoHPBar>().initLife = gvgPlayer.HP;
		prefab.GetComponent<PlayerHP>().life = hp;
		totalHp = hp;
		
		// Stored stats are ten times the movement speed. For example, spd 75 gives 7.5, and the
		// int copy passed to the game scene truncates it to 7.
		float speed = spd / 10f;
		
		// 自分のユニット
		if (GvGDataStore.getInstance().LocalPlayerInfo.UserId == gvgPlayer.UserId)
		{
			GvGGameScene gameScene = GameObject.Find("GameScene").GetComponent<GvGGameScene>();
			gameScene.myHp = hp;
			gameScene.myAtk = atk;
			gameScene.myDfc = dfc;
			gameScene.mySpd = (int)speed;
			Debug.Log("GvGGameScene.myParam is initialized.");
			
			string myUnitAnimPath = "Prefabs/GvG/Kassen/MyUnitAnim";
			var myUnitAnim = Object.Instantiate(Resources.Load(myUnitAnimPath)) as GameObject;
			myUnitAnim.transform.SetParent(prefab.transform);
			myUnitAnim.transform.localScale = new Vector3(2f, 1f, 0f);
			myUnitAnim.transform.localPosition = new Vector3(0f, -1.2f, 0f);
		}
		
		prefab.GetComponent<Heisyu>().heisyu = heisyu;
		prefab.GetComponent<UnitMover>().heisyu = heisyu;
		
		// Melee types KB and YR keep PlayerAttack and drop AttackLong. Every other type takes the
		// ranged branch, where TP fires bullets at 5x attack and YM fires arrows at 3x attack.
		if (heisyu == "KB" || heisyu == "YR")
		{
			prefab.GetComponent<PlayerAttack>().attack = atk;
			prefab.GetComponent<UnitMover>().speed = speed;
			Object.Destroy(prefab.GetComponent<AttackLong>());
		}
		else
		{
			string bulletPath = string.Empty;
			if (heisyu == "TP")
			{
				prefab.GetComponent<AttackLong>().attack = 5 * atk;
				bulletPath = "Prefabs/Player/PlayerBullet";
			}
			else if (heisyu == "YM")
			{
				prefab.GetComponent<AttackLong>().attack = 3 * atk;
				bulletPath = "Prefabs/Player/PlayerArrow";
			}
			prefab.GetComponent<AttackLong>().bullet = Resources.Load(bulletPath) as GameObject;
			prefab.GetComponent<UnitMover>().speed = speed;
			Object.Destroy(prefab.GetComponent<PlayerAttack>());
		}
		prefab.GetComponent<PlayerHP>().dfc = dfc;
		
		// 総大将
		if (busyoId == soudaisyoId)
		{
			prefab.GetComponent<PlayerHP>().taisyo = true;
			var detailTransform = prefab.transform.Find(Consts.Name.BusyoDtlPlayer);
			// Falls back to the enemy panel name, because replaceHPBarColorToEnemy renames the
			// panel.
			if (detailTransform == null)
			{
				detailTransform = prefab.transform.Find(Consts.Name.BusyoDtlEnemy);
			}
			detailTransform.transform.Find("NameLabel").GetComponent<TextMesh>().color = new Color(0.6862745f, 0.78431374f, 0f);
		}
		
		// 移動／攻撃のオーディオを付与する
		AudioController.addComponentMoveAttack(prefab, heisyu);
		
		GvGRank gvgRank = new GvGRank();
		int rankId = gvgRank.getRankId(kunkouAcm);
		// maxHp caps the total HP the unit may enter with, and the rank decides how much follower
		// HP is allowed on top of the leader's hp.
		int maxHp = hp + gvgRank.getTotalChildHp(rankId, hp);
		int childHpEach = gvgRank.getChildHp(hp);
		int childNum = 0;
		hpNow = Mathf.Min(hpNow, maxHp);
		// The follower count is the HP above the base HP divided by the HP of one follower,
		// rounded up. For example, with base HP 1000, hpNow 1250 and childHpEach 100, the excess
		// is 250, which gives 2 full followers plus 1 for the remainder of 50, so 3 in all. The
		// guard skips units with no excess and avoids dividing by zero.
		int childHpTotal = hpNow - gvgPlayer.HP;
		if (childHpTotal > 0 && childHpEach != 0)
		{
			int rest = childHpTotal % childHpEach;
			childNum = childHpTotal / childHpEach + (rest > 0 ? 1 : 0);
		}
		Debug.Log(string.Format("totalHp:{0} childNum:{1} ", maxHp, childNum));
		
		float chHp = childHpEach;
		string childPath = "Prefabs/Player/" + heisyu;
		
		float y = 3.0f;
		float yy = 3.0f;
		float yyy = 3.0f;
		float yyyy = 3.0f;
		// Followers count from 1. The first one also writes the shared follower stats onto the
		// leader's components.
		for (int count = 1; count <= childNum; count++)
		{
			var child = Object.Instantiate(Resources.Load(childPath)) as GameObject;
			child.transform.parent = prefab.transform;
			child.name = "Child" + count.ToString();
			
			GvGPlayerInfo playerInfo = child.AddComponent<GvGPlayerInfo>();
			playerInfo.PlayerInfo = gvgPlayer;
			
			// 兵科によって旗印の位置を変える（1列最大5人、最大4列）
			string sashimonoPath = "Prefabs/Sashimono/" + busyoId;
			var sashimonoPrefab = Object.Instantiate(Resources.Load(sashimonoPath)) as GameObject;
			sashimonoPrefab.transform.parent = child.transform;
			sashimonoPrefab.transform.localScale = new Vector2(0.3f, 0.3f);
			
			// Column layout: followers 1–5 stand rowStartX to the left of the leader, and each
			// further group of five moves 3 units further left. Within a column, y starts at +3
			// and steps down 1.5, giving +3, +1.5, 0, -1.5 and -3. For example, KB follower 7
			// lands at x - 7, y + 1.5. Followers past 20 get no position here.
			float rowStartX = 4f;
			if (heisyu == "YR")
			{
				sashimonoPrefab.transform.localPosition = new Vector2(-1f, 0.6f);
				rowStartX = 3f;
			}
			else if (heisyu == "KB")
			{
				sashimonoPrefab.transform.localPosition = new Vector2(-0.5f, 1f);
			}
			else if (heisyu == "TP" || heisyu == "YM")
			{
				sashimonoPrefab.transform.localPosition = new Vector2(-0.8f, 0.5f);
			}
			
			if (heisyu == "YR" || heisyu == "KB" || heisyu == "TP" || heisyu == "YM")
			{
				Vector3 basePos = prefab.transform.position;
				if (count < 6) {
					child.transform.position = new Vector2(basePos.x - rowStartX, basePos.y + y);
					y -= 1.5f;
				} else if (5 < count && count < 11) {
					child.transform.position = new Vector2(basePos.x - (rowStartX + 3f), basePos.y + yy);
					yy -= 1.5f;
				} else if (10 < count && count < 16) {
					child.transform.position = new Vector2(basePos.x - (rowStartX + 6f), basePos.y + yyy);
					yyy -= 1.5f;
				} else if (15 < count && count < 21) {
					child.transform.position = new Vector2(basePos.x - (rowStartX + 9f), basePos.y + yyyy);
					yyyy -= 1.5f;
				}
			}
			
			// ataWork is computed on every pass but only read when count is 1.
			int ataWork = (int)statusGet.getChAtkDfc((int)chHp, hp);
			if (count == 1)
			{
				prefab.GetComponent<PlayerHP>().childQty = childNum;
				prefab.GetComponent<PlayerHP>().childHP = (int)chHp;
				// Adds the followers' HP to the total returned to the caller, counted as a
				// per-follower value times childNum.
				totalHp += (int)chHp * childNum;
				
				// Ranged followers use the same multipliers as the leader (3 for YM, 5 for TP).
				// For melee, each follower adds ataWork to the leader's attack, and every type
				// adds childNum * ataWork to defence.
				if (heisyu == "YM") {
					prefab.GetComponent<AttackLong>().childAttack = ataWork * 3;
					prefab.GetComponent<Heisyu>().atk = ataWork * 3;
				} else if (heisyu == "TP") {
					prefab.GetComponent<AttackLong>().childAttack = ataWork * 5;
					prefab.GetComponent<Heisyu>().atk = ataWork * 5;
				} else {
					prefab.GetComponent<PlayerAttack>().attack = prefab.GetComponent<PlayerAttack>().attack + childNum * ataWork;
					prefab.GetComponent<Heisyu>().atk = ataWork;
				}
				prefab.GetComponent<PlayerHP>().dfc = prefab.GetComponent<PlayerHP>().dfc + childNum * ataWork;
				prefab.GetComponent<Heisyu>().dfc = ataWork;
			}
		}
		
		// initExtension must run last, after all components and followers are in place, because it
		// swaps the collider.
		initExtension(prefab);
		
		return totalHp;
	}
	
	/// <summary>
	/// Both ids are clamped into range first, so an out-of-range placeId such as 20 falls back to
	/// camp 10. Camp 0, the home camp, uses the tighter defence grid instead of the field
	/// formation. Camps with x &gt; 0 mirror the offset's x. For example, placeId 4 with mapId 1
	/// gives (74, 9) + (-5.2, 0) = (68.8, 9).
	/// </summary>
	public static Vector2 getInitPosition(int placeId, int mapId)
	{
		// 陣のセーフティ
		//0 = 本陣
		placeId = Mathf.Min(listPlace.Length-1, placeId);
		placeId = Mathf.Max(0, placeId);

		// 陣形セーフティ - 枠数でセーフティを掛けます
		mapId = Mathf.Min(listOffset.Length - 1, mapId);
		// listOffset and listOffsetDefence both hold 25 entries, so clamping against listOffset
		// also keeps the defence index valid. Resizing either array breaks this.
		mapId = Mathf.Max(0, mapId);

		// デフォルトのオフセット
		Vector2 offset = listOffset[mapId];
		
		// 本陣の場合は陣内のオフセットを使います
		if (placeId == 0)
		{
			offset = listOffsetDefence[mapId];
		}
		
		var pos = listPlace[placeId];
		
		// 陣地が右であれば反転する
		if (pos.x > 0)
		{
			// The home camp has x = 0 and is never mirrored.
			offset.x = -offset.x;
		}
		
		// 初期位置と陣形、両方の位置を加算して配置をします
		return (pos + offset);
	}
	
	private static void initPosition(int placeId, int mapId, GameObject prefab)
	{
		prefab.transform.position = getInitPosition(placeId, mapId);
	}
	
	/// <summary>
	/// langId 2 selects the Eng panel, 3 selects the SChn panel, and any other value selects the
	/// default. The panel is renamed to BusyoDtlPlayer whichever variant is loaded.
	/// </summary>
	private static GameObject initBusyoDetailInfo(int langId, string busyoName, GameObject prefab)
	{
		string detailPath = string.Empty;
		if (langId == 2)
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayerEng";
		}
		else if (langId == 3)
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayerSChn";
		}
		else
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayer";
		}
		
		var detailObj = Object.Instantiate(Resources.Load (detailPath)) as GameObject;
		detailObj.transform.SetParent(prefab.transform);
		detailObj.transform.localPosition = new Vector3(0f, 1.3f, -1f);
		detailObj.transform.localScale = new Vector3(1.3f, 1.3f, 0);
		detailObj.name = "BusyoDtlPlayer";
		
		var nameLabelObj = detailObj.transform.Find("NameLabel").gameObject;
		nameLabelObj.GetComponent<TextMesh>().text = busyoName;
		
		return detailObj;
	}
	
	/// <summary>
	/// senpouArray is read by fixed index: 0 is the id and also feeds the sea check, then 1, 2 and
	/// 4 through 8 are read, while index 3 is not read. The casts unbox directly, so each slot must
	/// hold exactly an int or a float as cast. Tactic lines are indexed by busyoId - 1, so ids are
	/// 1-based.
	/// </summary>
	private static void initSenpou(int langId, int busyoId, ArrayList senpouArray, GameObject prefab)
	{
		StatusGet statusGet = new StatusGet();
		bool seaFlg = statusGet.getSenpouOnlySeaFlg((int)senpouArray[0]);
		
		if(!seaFlg)
		{		
			//通常の戦法だったら
			prefab.GetComponent<SenpouController>().senpouId = (int)senpouArray[0];
			prefab.GetComponent<SenpouController>().senpouTyp = senpouArray[1].ToString();
			prefab.GetComponent<SenpouController>().senpouName = senpouArray[2].ToString();
			prefab.GetComponent<SenpouController>().senpouEach = (float)senpouArray[4];
			prefab.GetComponent<SenpouController>().senpouRatio = (float)senpouArray[5];
			prefab.GetComponent<SenpouController>().senpouTerm = (float)senpouArray[6];
			prefab.GetComponent<SenpouController>().senpouStatus = (int)senpouArray[7];
			prefab.GetComponent<SenpouController>().senpouLv = (int)senpouArray[8];
			
			Entity_serihu_mst serihuMst = Resources.Load ("Data/serihu_mst") as Entity_serihu_mst;
			string message = string.Empty;
			if (langId == 2)
			{
				message = serihuMst.param[busyoId-1].senpouMsgEng;
			}
			else if (langId == 3)
			{
				message = serihuMst.param[busyoId-1].senpouMsgSChn;
			}
			else
			{
				message = serihuMst.param[busyoId-1].senpouMsg;
			}
			prefab.GetComponent<SenpouController>().senpouSerihu = message;
		}
		else
		{
			// 海専用の戦法はつけない
			Object.Destroy(prefab.GetComponent<SenpouController>());
		}		
	}
	
	/// <summary>
	/// Each commander's animator controller lives under Animation/Busyo/ and is named by its id.
	/// </summary>
	private static void replaceAnimationBusyo(int busyoId, GameObject prefab)
	{
		replaceAnimation("Animation/Busyo/" + busyoId, prefab);
	}
	
	public static void replaceAnimation(string path, GameObject prefab)
	{
		// アニメーションの差し替え
		Animator animator = prefab.GetComponent<Animator>();
		
		if (animator != null)
		{
			// Assigns a clone of the loaded controller. An object without an Animator is left
			// unchanged.
			animator.runtimeAnimatorController = Object.Instantiate(Resources.Load (path)) as RuntimeAnimatorController;
		}
	}
	
	/// <summary>
	/// placeId is not used. The result is always the last formation slot, 24, which is (-10.4, 0)
	/// in the field table and (0, 0), the centre, in the home-camp grid.
	/// </summary>
	public static int getIndexForSoudaisyo(int placeId) {
		return listOffset.Length - 1;
	}
	
	// 兵卒から合流部隊を作成する
	public void makeEngunInstance(int busyoId, int hp, int atk, int dfc, int spd, ArrayList senpouArray, string busyoName, int ch_num, int ch_lv)
	{
		#region 先頭兵インスタンス設置（プレハブからに配置）
		string path = "Prefabs/Player/"+busyoId;
		//prefabは、Resources内からの相対パスを必要とする。拡張子は指定しない
		var prefab = Object.Instantiate(Resources.Load (path)) as GameObject;
		
		prefab.name = busyoId.ToString();
		
		StatusGet statusGet = new StatusGet();
		bool seaFlg = statusGet.getSenpouOnlySeaFlg((int)senpouArray[0]);
		int langId = PreviewLabs.PlayerPrefs.GetInt("langId");
		
		if(!seaFlg)
		{		
			//通常の戦法だったら
			prefab.GetComponent<SenpouController>().senpouId = (int)senpouArray[0];
			prefab.GetComponent<SenpouController>().senpouTyp = senpouArray[1].ToString();
			prefab.GetComponent<SenpouController>().senpouName = senpouArray[2].ToString();
			prefab.GetComponent<SenpouController>().senpouEach = (float)senpouArray[4];
			prefab.GetComponent<SenpouController>().senpouRatio = (float)senpouArray[5];
			prefab.GetComponent<SenpouController>().senpouTerm = (float)senpouArray[6];
			prefab.GetComponent<SenpouController>().senpouStatus = (int)senpouArray[7];
			prefab.GetComponent<SenpouController>().senpouLv = (int)senpouArray[8];
			
			Entity_serihu_mst serihuMst = Resources.Load ("Data/serihu_mst") as Entity_serihu_mst;
			string message = string.Empty;
			if (langId == 2)
			{
				message = serihuMst.param[busyoId-1].senpouMsgEng;
			}
			else if (langId == 3)
			{
				message = serihuMst.param[busyoId-1].senpouMsgSChn;
			}
			else
			{
				message = serihuMst.param[busyoId-1].senpouMsg;
			}
			prefab.GetComponent<SenpouController>().senpouSerihu = message;			
		}
		else
		{
			// 海専用の戦法はつけない
			Object.Destroy(prefab.GetComponent<SenpouController>());
		}		
		
		prefab.GetComponent<Kunkou>().engunFlg = true;

		// 計算用
		int calcHp = hp * 100;
		int calcAtk = atk * 10;
		int calcDfc = dfc * 10;
		#endregion
		
		#region 先頭兵の設定
		
		#region HPバー、名前ラベルを付ける。
		string detailPath = string.Empty;
		if (langId == 2)
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayerEng";
		}
		else if (langId == 3)
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayerSChn";
		}
		else
		{
			detailPath = "Prefabs/BusyoDtl/BusyoDtlPlayer";
		}
		var detailObj = Object.Instantiate(Resources.Load (detailPath)) as GameObject;
		detailObj.transform.SetParent(prefab.transform);
		detailObj.transform.localPosition = new Vector3(0f, 1.3f, -1f);
		detailObj.transform.localScale = new Vector3(1.3f, 1.3f, 0);
		detailObj.name = "BusyoDtlPlayer";
		
		var nameLabelObj = detailObj.transform.Find("NameLabel").gameObject;
		nameLabelObj.GetComponent<TextMesh>().text = busyoName;
		var hpBar = detailObj.transform.Find("MinHpBar").gameObject;
		hpBar.GetComponent<BusyoHPBar>().initLife = calcHp;
		#endregion
		
		//合流部隊の初期位置
		prefab.transform.position = new Vector2(-20, -16 );
		//所在ラインを設定する。
		prefab.GetComponent<LineLocation>().nowLine=5;
				
		#endregion
				
		#region 兵種別のパラメータを設定する。
		BusyoInfoGet busyoInfoGet = new BusyoInfoGet();
		string heisyu = busyoInfoGet.getHeisyu(busyoId);
		
		prefab.GetComponent<PlayerHP>().life = calcHp;

		float speedWork = spd / 10f;
		// The melee or ranged branch is chosen by whether the prefab has a PlayerAttack component,
		// not by troop type. A ranged type that is neither TP nor YM gets no attack value.
		if (prefab.GetComponent<PlayerAttack>())
		{
			prefab.GetComponent<PlayerAttack>().attack = calcAtk;
			prefab.GetComponent<UnitMover>().speed = speedWork;
		}
		else
		{
			if (heisyu == "TP") {
				prefab.GetComponent<AttackLong>().attack = 5 * calcAtk;
			} else if (heisyu == "YM") {
				prefab.GetComponent<AttackLong>().attack = 3 * calcAtk;
			}
			prefab.GetComponent<UnitMover>().speed = speedWork;
		}
		prefab.GetComponent<PlayerHP>().dfc = calcDfc;

		prefab.GetComponent<UnitMover>().heisyu = heisyu;
			
		// 移動／攻撃のオーディオを付与する
		AudioController.addComponentMoveAttack(prefab, heisyu);
		#endregion

		Entity_lvch_mst lvchMst = Resources.Load("Data/lvch_mst") as Entity_lvch_mst;
		int heisyuId = 0;
		// Maps the troop type to a row of the level/child table: KB is 0, YR is 1, TP is 2 and YM
		// is 3. Any other type falls back to row 0.
		if (heisyu == "KB") {
			heisyuId = 0;
		} else if (heisyu == "YR") {
			heisyuId = 1;
		} else if (heisyu == "TP") {
			heisyuId = 2;
		} else if (heisyu == "YM") {
			heisyuId = 3;
		}
		object engunMst = lvchMst.param[heisyuId]; 
		System.Type engunType = engunMst.GetType();
		
		string chLvStr = "lv" + ch_lv.ToString();
		// Reads the follower HP by reflection from a field named "lv" plus the level, so ch_lv 3
		// reads field lv3. The field must exist and hold an int, and the value is then multiplied
		// by 10.
		System.Reflection.FieldInfo chLvField = engunType.GetField(chLvStr);
		int chHpNow = (int)chLvField.GetValue(engunMst);
		
		float chHp = chHpNow;
		chHp *= 10;
		#region 小兵を配置する。
		
		string childPath = "Prefabs/Player/"+heisyu;
		
		float y = 3.0f;
		float yy = 3.0f;
		float yyy = 3.0f;
		float yyyy = 3.0f;
		for (int count = 1; count <= ch_num; count++){
			var child = Object.Instantiate (Resources.Load (childPath)) as GameObject;
			child.transform.parent = prefab.transform;
			child.name = "Child"+count.ToString();
			
			#region 小兵を先頭兵の後ろに並べる
			//兵科によって旗印の位置を変える
			// 兵数は 1列最大5人まで、最大4列
			string sashimonoPath = "Prefabs/Sashimono/"+busyoId;
			var sashimonoPrefab = Object.Instantiate (Resources.Load(sashimonoPath)) as GameObject;
			sashimonoPrefab.transform.parent = child.transform;
			sashimonoPrefab.transform.localScale = new Vector2(0.3f, 0.3f);
			// Same column layout as makeInstance: YR columns sit 3, 6, 9 and 12 to the left, and
			// the other types sit 4, 7, 10 and 13, with y stepping down from +3.
			if (heisyu == "YR") {
				sashimonoPrefab.transform.localPosition = new Vector2(-1f, 0.6f);
				
				if (count < 6) {
					child.transform.position = new Vector2(prefab.transform.position.x - 3f , prefab.transform.position.y + y);
					y -= 1.5f;
				} else if (5 < count && count < 11) {
					child.transform.position = new Vector2(prefab.transform.position.x -6f, prefab.transform.position.y + yy);
					yy -= 1.5f;	
				} else if (10 < count && count < 16) {
					child.transform.position = new Vector2(prefab.transform.position.x -9f, prefab.transform.position.y + yyy);
					yyy -= 1.5f;	
				} else if (15 < count && count < 21) {
					child.transform.position = new Vector2(prefab.transform.position.x -12f, prefab.transform.position.y + yyyy);
					yyyy -= 1.5f;			
				}
			} else if (heisyu == "KB") {
				sashimonoPrefab.transform.localPosition = new Vector2(-0.5f, 1f);
				
				if (count < 6) {
					child.transform.position = new Vector2(prefab.transform.position.x - 4f , prefab.transform.position.y + y);
					y -= 1.5f;
				} else if (5 < count && count < 11) {
					child.transform.position = new Vector2(prefab.transform.position.x - 7f, prefab.transform.position.y + yy);
					yy -= 1.5f;
				} else if (10 < count && count < 16) {
					child.transform.position = new Vector2(prefab.transform.position.x - 10f, prefab.transform.position.y + yyy);
					yyy -= 1.5f;
				} else if (15 < count && count < 21) {
					child.transform.position = new Vector2(prefab.transform.position.x - 13f, prefab.transform.position.y + yyyy);
					yyyy -= 1.5f;
				}
			} else if (heisyu == "TP") {
				sashimonoPrefab.transform.localPosition = new Vector2(-0.8f, 0.5f);
				
				if (count < 6) {
					child.transform.position = new Vector2(prefab.transform.position.x - 4f , prefab.transform.position.y + y);
					y -= 1.5f;
				} else if (5 < count && count < 11) {
					child.transform.position = new Vector2(prefab.transform.position.x - 7f, prefab.transform.position.y + yy);
					yy -= 1.5f;	
				} else if (10 < count && count < 16) {
					child.transform.position = new Vector2(prefab.transform.position.x - 10f, prefab.transform.position.y + yyy);
					yyy -= 1.5f;	
				} else if (15 < count && count < 21) {
					child.transform.position = new Vector2(prefab.transform.position.x - 13f, prefab.transform.position.y + yyyy);
					yyyy -= 1.5f;			
				}
			} else if (heisyu == "YM") {
				sashimonoPrefab.transform.localPosition = new Vector2(-0.8f, 0.5f);
				
				if (count < 6) {
					child.transform.position = new Vector2(prefab.transform.position.x - 4f , prefab.transform.position.y + y);
					y -= 1.5f;
				} else if (5 < count && count < 11) {
					child.transform.position = new Vector2(prefab.transform.position.x - 7f, prefab.transform.position.y + yy);
					yy -= 1.5f;		
				} else if (10 < count && count < 16) {
					child.transform.position = new Vector2(prefab.transform.position.x - 10f, prefab.transform.position.y + yyy);
					yyy -= 1.5f;	
				} else if (15 < count && count < 21) {
					child.transform.position = new Vector2(prefab.transform.position.x - 13f, prefab.transform.position.y + yyyy);
					yyyy -= 1.5f;				
				}
			}
			#endregion
			
			// Same folding of follower strength as in makeInstance, but ataWork is based on the
			// scaled calcHp, and the Heisyu component is not set.
			if (count == 1) {
				prefab.GetComponent<PlayerHP>().childQty = ch_num;
				prefab.GetComponent<PlayerHP>().childHP = (int)chHp;
				
				StatusGet statusGet2 = new StatusGet();
				int ataWork = (int)statusGet2.getChAtkDfc((int)chHp, calcHp);
				if (heisyu == "YM") {
					prefab.GetComponent<AttackLong>().childAttack = ataWork* 3;
				} else if (heisyu == "TP") {
					prefab.GetComponent<AttackLong>().childAttack = ataWork* 5;
				} else {
					prefab.GetComponent<PlayerAttack>().attack = prefab.GetComponent<PlayerAttack>().attack + ch_num * ataWork;
				}
				prefab.GetComponent<PlayerHP>().dfc = prefab.GetComponent<PlayerHP>().dfc + ch_num * ataWork;
			}
		}
		#endregion
		
		initExtension(prefab);
	}

	/// <summary>
	/// Replaces the PolygonCollider2D with a BoxCollider2D sized from the replaceBoxColliderSize
	/// settings, when the replace option is on.
	/// </summary>
	public static void initExtension(GameObject prefab)
	{
		if (PlayerInstance.isDebugEnableReplaceCollider)
		{
			var oldCol = prefab.GetComponent<PolygonCollider2D>();
			Object.Destroy(oldCol);

			var newCol = prefab.AddComponent<BoxCollider2D>();
			
			newCol.size = new Vector2(PlayerInstance.replaceBoxColliderSizeX, PlayerInstance.replaceBoxColliderSizeY);
			newCol.enabled = false;
			
			newCol.enabled = true;
		}
	}
	
	/// <summary>
	/// Renames the detail panel to the enemy name so later lookups, such as the commander-in-chief
	/// check in makeInstance, find it there. It also swaps the mini HP bar sprite. An object
	/// without either panel name is left unchanged.
	/// </summary>
	public static void replaceHPBarColorToEnemy(GameObject gameObject)
	{
		var detailTransform = gameObject.transform.Find (Consts.Name.BusyoDtlPlayer);
		if(detailTransform == null) // instantiate 後の確定タイミングで名前が変わっているケースがあるので念のため
		{
			detailTransform = gameObject.transform.Find (Consts.Name.BusyoDtlEnemy);
		}
		
		if (detailTransform != null)
		{
			detailTransform.name = Consts.Name.BusyoDtlEnemy;

			var minHpBar = detailTransform.Find(Consts.Name.MinHpBar);
			if(minHpBar)
			{
				var spriteAssetPath = "Prefabs/PostKassen/Sprite/minHpBar3";
				minHpBar.GetComponent<SpriteRenderer>().sprite = Resources.Load(spriteAssetPath, typeof(Sprite)) as Sprite;
			}
		}
	}
}
