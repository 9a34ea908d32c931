/*
 * Reads senpou names from the master by 1-based id and prices level-ups.
 */
using UnityEngine;

/// <summary>
/// 戦法の名前と、戦法・策のレベル上げに要る金。
/// </summary>
public class Senpou {

	//戦法マスター取得
	Entity_senpou_mst senpouMst = Resources.Load("Data/senpou_mst") as Entity_senpou_mst;

	/// <summary>
	/// langId 2 picks nameEng, 3 picks nameSChn, and any other value picks name.
	/// </summary>
	public string getName(int senpouId, int langId){
		Entity_senpou_mst.Param senpou = senpouMst.param[senpouId-1];
		if (langId == 2) {
			return senpou.nameEng;
		} else if (langId == 3) {
			return senpou.nameSChn;
		}
		return senpou.name;
	}

	//lvに上げるのに要る金 (Lv2 で 2000)
	public int getSenpouRequiredMoney(int lv){
		return lv * 1000;
	}
}
