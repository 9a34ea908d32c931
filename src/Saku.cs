/*
 * Holds the strategy values of one battle slot. On click it copies them into the GvGGameScene
 * singleton so the scene can use the strategy at the next touch. It also reads the saku master for
 * names and for an info list about a busyo's strategy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 策。合戦の策スロットに付くコンポーネントで、new Saku() で策の情報も引ける。
/// </summary>
public class Saku : MonoBehaviour {

	//スロットの策 (GvGGameScene が設定する)
	public int sakuId;
	public int sakuEffect;
	public string sakuHeisyu;
	public float sakuHeiSts;
	public int sakuBusyoId;
	public float sakuBusyoSpeed;

	//合戦の策スロットを押す: 次に触った所で使う (GvGGameScene.Update)
	public void OnClick(){
		GvGGameScene scene = GvGGameScene.getInstance();
		scene.sakuFlg = true;
		scene.sakuBtn = gameObject;
		scene.sakuId = sakuId;
		scene.sakuEffect = sakuEffect;
		scene.sakuHeisyu = sakuHeisyu;
		scene.sakuHeiSts = sakuHeiSts;
		scene.sakuBusyoId = sakuBusyoId;
		scene.sakuBusyoSpeed = sakuBusyoSpeed;
	}

	public string getSakuName(int sakuId, int langId){
		Entity_saku_mst.Param saku = getSakuMst().param[sakuId-1];
		return (langId == 2) ? saku.nameEng : saku.name;
	}

	/**
	 * 武将の策: 0 策ID, 1 名前, 2 所有残り個数 (南蛮アイテムを使わない策は "-"), 3 説明, 4 効果値
	 */
	public List<string> getSakuInfo(int busyoId, int sakuLv){
		int id = new BusyoInfoGet().getSakuId(busyoId);
		Entity_saku_mst.Param saku = getSakuMst().param[id-1];
		int langId = PreviewLabs.PlayerPrefs.GetInt("langId");
		// Effect grows by effectUp for each level above 1: effect 10, effectUp 2 and sakuLv 3 give
		// 14.
		int effect = saku.effect + saku.effectUp * (sakuLv - 1);

		string qty = "-";
		// item is an index into the comma-separated nanbanItem preference; an index past the end
		// or an unparseable entry counts as 0.
		if (saku.item >= 0) {
			string[] items = PreviewLabs.PlayerPrefs.GetString("nanbanItem").Split(',');
			int num = 0;
			if (saku.item < items.Length) {
				int.TryParse(items[saku.item], out num);
			}
			qty = num.ToString();
		}
		// The effect value fills the {0} slot of the description.
		string exp = string.Format((langId == 2) ? saku.expEng : saku.exp, effect);

		return new List<string> { id.ToString(), getSakuName(id, langId), qty, exp, effect.ToString() };
	}

	//MonoBehaviour なのでマスターは使う時に読む
	private Entity_saku_mst getSakuMst(){
		return Resources.Load("Data/saku_mst") as Entity_saku_mst;
	}
}
