/*
 * Reads general data from the busyo_mst asset, which each instance loads once. Every lookup
 * indexes the list by id minus one, so ids must start at 1 in row order, and an id outside the
 * list throws. GvG starting stats come from StatusGet at level 1.
 */
using UnityEngine;

/// <summary>
/// 武将の情報。主君はどのシナリオでも同じ。
/// </summary>
public class BusyoInfoGet {

	//武将マスター取得
	Entity_busyo_mst busyoMst = Resources.Load("Data/busyo_mst") as Entity_busyo_mst;

	public int getCount(){
		return busyoMst.param.Count;
	}

	public string getName(int busyoId, int langId){
		Entity_busyo_mst.Param busyo = busyoMst.param[busyoId-1];
		// langId 2 selects the English name; any other value returns the Japanese one.
		return (langId == 2) ? busyo.nameEng : busyo.name;
	}

	public string getRank(int busyoId){
		return busyoMst.param[busyoId-1].rank;
	}

	public string getHeisyu(int busyoId){
		return busyoMst.param[busyoId-1].heisyu;
	}

	//主君の大名ID (0は主君なし)
	public int getDaimyoId(int busyoId, int scenarioId){
		return busyoMst.param[busyoId-1].daimyoId;
	}

	//主君がいない時の縁の大名ID
	public int getDaimyoHst(int busyoId, int scenarioId){
		return busyoMst.param[busyoId-1].daimyoHst;
	}

	public int getSenpouId(int busyoId){
		return busyoMst.param[busyoId-1].senpouId;
	}

	public int getSakuId(int busyoId){
		return busyoMst.param[busyoId-1].sakuId;
	}

	//GvGの初期値 (Lv1、HPは10倍)
	public int getGvGHP(int busyoId){
		// Example: a level-1 HP of 45 from StatusGet gives 450 here.
		return new StatusGet().getHp(busyoId, 1) * 10;
	}

	public int getGvGAtk(int busyoId){
		return new StatusGet().getAtk(busyoId, 1);
	}

	public int getGvGDfc(int busyoId){
		return new StatusGet().getDfc(busyoId, 1);
	}

	public int getGvGSpd(int busyoId){
		return new StatusGet().getSpd(busyoId, 1);
	}

	//最大値 (Lv100)
	public int getMaxHp(int busyoId){
		return busyoMst.param[busyoId-1].maxHp;
	}

	public int getMaxAtk(int busyoId){
		return busyoMst.param[busyoId-1].maxAtk;
	}

	public int getMaxDfc(int busyoId){
		return busyoMst.param[busyoId-1].maxDfc;
	}

	public int getMaxSpd(int busyoId){
		return busyoMst.param[busyoId-1].maxSpd;
	}
}
