/*
 * Finds a stage row in the stage master by country and stage id, and returns its name, battle map
 * or special map value.
 */
using UnityEngine;

/// <summary>
/// 国ごとのステージ (1〜10、10 は本城)。
/// </summary>
public class Stage {

	//ステージマスター取得
	Entity_stage_mst stageMst = Resources.Load("Data/stage_mst") as Entity_stage_mst;

	private Entity_stage_mst.Param getStage(int kuniId, int stageId){
		// Find returns null when no row matches, and the getters then throw
		// NullReferenceException.
		return stageMst.param.Find(stage => stage.kuniId == kuniId && stage.stageId == stageId);
	}

	public string getStageName(int kuniId, int stageId, int langId){
		Entity_stage_mst.Param stage = getStage(kuniId, stageId);
		return (langId == 2) ? stage.nameEng : stage.name;
	}

	//合戦マップ (1〜3)
	public int getStageMap(int kuniId, int stageId){
		return getStage(kuniId, stageId).map;
	}

	//GvGConsts.MapSpecial (0はなし)
	public int getMapSpecial(int kuniId, int stageId){
		return getStage(kuniId, stageId).mapSpecial;
	}
}
