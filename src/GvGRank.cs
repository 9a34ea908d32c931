/*
 * Maps an accumulated kunkou total to a 1-based rank ID using the rank master asset loaded from
 * Resources, then uses that ID to read the rank text and the per-step and cumulative kunkou of
 * that row. It also derives child HP from a max HP and scales it by rank.
 */
using UnityEngine;

public class GvGRank {

	//GVGランクマスター取得
	Entity_gvg_rank_mst rankMst = Resources.Load("Data/gvg_rank_mst") as Entity_gvg_rank_mst;

	/**
	 * 現在のランクIDを取得
	 */
	public int getRankId(int kunkouAcm){

		int rankId = 0;

		for (int i = 0; i < rankMst.param.Count; i++) {

			//必要武功の合計

			int totalKunkou = rankMst.param[i].totalKunkou;

			// The loop never exits early, so rankId ends as the position of the last row whose
			// threshold is met, or 0 when no row is met.
			if (totalKunkou <= kunkouAcm) {

				rankId = (i + 1);
			} 
		} 	

		return rankId;
	}

	/**
	 * ランク文字を取得
	 */
	public string getRank(int rankId){

		return rankMst.param[rankId-1].rank;
	}

	/**
	 * 各段階ランクアップの際に必要な武功を取得
	 */
	public int getNeedKunkou(int rankId){

		return rankMst.param[rankId-1].needKunkou;
	}

	/**
	 * 総武功量取得
	 */
	public int getTotalKunkou(int rankId){

		return rankMst.param[rankId-1].totalKunkou;
	}

	/**
	 * 総子供HP取得
	 */
	public int getTotalChildHp(int rankId, int hp){
		//子供Hp * (ランクid-1）[※ランク2つ上がったら子供２体分のHP増える]
		return getChildHp(hp) * (rankId-1);
	}
	/**
	 * 子供HP取得
	 */
	public int getChildHp(int hp){
		//計算式：武将の最大ＨＰ×５％

		float childHp = ((hp * 5f) / 100.0f);
		// HP is taken at 5% and rounded to tens, with a floor of 10. For example, hp 1000 gives
		// 50, then 5, then 50. hp 100 gives 5, then 0.5, which RoundToInt makes 0, so the result
		// is forced to 10.
		int childHpInt = Mathf.RoundToInt ((childHp / 10));

		if(childHpInt == 0){
			childHpInt = 1;
		}

		childHpInt = childHpInt * 10;
		return childHpInt;
	}

	/**
	 * ランクの最高値を取得
	 */
	public int getMaxRankNo(){
		return rankMst.param.Count;
	}
}
