/*
 * Computes a busyo's HP, attack, defence and speed at a level by linear interpolation between the
 * master values for levels 1 and 100. It also packs senpou data from the senpou master into a
 * list.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 武将のレベル別ステータスと戦法。
/// </summary>
public class StatusGet {

	const int MAX_LV = 100;

	//武将マスター、戦法マスター取得
	Entity_busyo_mst busyoMst = Resources.Load("Data/busyo_mst") as Entity_busyo_mst;
	Entity_senpou_mst senpouMst = Resources.Load("Data/senpou_mst") as Entity_senpou_mst;

	public int getHp(int busyoId, int lv){
		Entity_busyo_mst.Param busyo = busyoMst.param[busyoId-1];
		return getLvStatus(busyo.hp, busyo.maxHp, lv);
	}

	public int getAtk(int busyoId, int lv){
		Entity_busyo_mst.Param busyo = busyoMst.param[busyoId-1];
		return getLvStatus(busyo.atk, busyo.maxAtk, lv);
	}

	public int getDfc(int busyoId, int lv){
		Entity_busyo_mst.Param busyo = busyoMst.param[busyoId-1];
		return getLvStatus(busyo.dfc, busyo.maxDfc, lv);
	}

	public int getSpd(int busyoId, int lv){
		Entity_busyo_mst.Param busyo = busyoMst.param[busyoId-1];
		return getLvStatus(busyo.spd, busyo.maxSpd, lv);
	}

	//Lv1の値からLv100の値まで一定に伸びる
	private int getLvStatus(int lv1, int lv100, int lv){
		// The math is integer and multiplies before dividing. lv1 10 and lv100 109 give 10 +
		// 99*49/99 = 59 at level 50. lv1 10 and lv100 60 give 10 + 50/99 = 10 at level 2.
		return lv1 + (lv100 - lv1) * (lv - 1) / (MAX_LV - 1);
	}

	public string getHeisyu(int busyoId){
		return new BusyoInfoGet().getHeisyu(busyoId);
	}

	/**
	 * 武将の戦法: 0 ID, 1 種類, 2 名前, 3 効果文, 4 each, 5 ratio, 6 term, 7 レベルの効果値, 8 レベル
	 * GvGでは敵味方で戦法は変わらない (enemyFlg)
	 */
	public ArrayList getSenpou(int busyoId, bool enemyFlg, int senpouLv){
		int senpouId = new BusyoInfoGet().getSenpouId(busyoId);
		Entity_senpou_mst.Param senpou = senpouMst.param[senpouId-1];
		// Reads the field named lv plus the level by reflection, so senpouLv 3 reads lv3. A level
		// with no such field throws NullReferenceException.
		int status = (int)senpou.GetType().GetField("lv" + senpouLv).GetValue(senpou);

		ArrayList senpouArray = new ArrayList();
		senpouArray.Add(senpouId);
		senpouArray.Add(senpou.typ);
		senpouArray.Add(new Senpou().getName(senpouId, PreviewLabs.PlayerPrefs.GetInt("langId")));
		senpouArray.Add(senpou.effection);
		senpouArray.Add(senpou.each);
		senpouArray.Add(senpou.ratio);
		senpouArray.Add(senpou.term);
		senpouArray.Add(status);
		senpouArray.Add(senpouLv);
		return senpouArray;
	}

	//海でしか使えない戦法か
	public bool getSenpouOnlySeaFlg(int senpouId){
		return senpouMst.param[senpouId-1].onlySeaFlg;
	}

	//子の攻撃・防御は子のHPの1割 (hpは武将のHP)
	public float getChAtkDfc(int chHp, int hp){
		// Float division, so chHp 55 gives 5.5.
		return chHp / 10f;
	}
}
