/*
 * Looks up a scenario row by id on each call, falling back to an empty row, for the start year,
 * the localized name and the next scenario id.
 */
using UnityEngine;

/// <summary>
/// シナリオ (id は 0 から)。
/// </summary>
public class Scenario {

	// 表に無い id は空の行 (年 0、名前なし、次は 0)
	private static Entity_scenario_mst.Param getScenario(int scenarioId){
		Entity_scenario_mst scenarioMst = Resources.Load("Data/scenario_mst") as Entity_scenario_mst;
		return scenarioMst.param.Find(p => p.id == scenarioId) ?? new Entity_scenario_mst.Param();
	}

	//開始年
	public static int getYear(int scenarioId){
		return getScenario(scenarioId).year;
	}

	public static string getName(int scenarioId){
		Entity_scenario_mst.Param scenario = getScenario(scenarioId);
		// langId 2 selects the English name.
		return (PreviewLabs.PlayerPrefs.GetInt("langId") == 2) ? scenario.nameEng : scenario.name;
	}

	public static int getNextScenarioId(int scenarioId){
		return getScenario(scenarioId).nextId;
	}
}
