/*
 * Reads country rows from the kuni master by kuniId minus one, for names, map icon positions,
 * ruling daimyo and neighbour lists. It also runs a breadth-first search over those neighbour
 * lists to count the steps between two countries through one daimyo's territory.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 国の情報。勢力図はどのシナリオでも同じ。
/// </summary>
public class KuniInfo {

	//国マスター取得
	Entity_kuni_mst kuniMst = Resources.Load("Data/kuni_mst") as Entity_kuni_mst;

	public int getCount(){
		return kuniMst.param.Count;
	}

	public string getKuniName(int kuniId, int langId){
		Entity_kuni_mst.Param kuni = kuniMst.param[kuniId-1];
		return (langId == 2) ? kuni.nameEng : kuni.name;
	}

	public string getKuniName(int kuniId){
		return getKuniName(kuniId, PreviewLabs.PlayerPrefs.GetInt("langId"));
	}

	public static string GetKuniName(int kuniId){
		return new KuniInfo().getKuniName(kuniId);
	}

	/**
	 * 地図上の国アイコンの位置
	 */
	public int getLocationX(int kuniId){
		return kuniMst.param[kuniId-1].locationX;
	}

	public int getLocationY(int kuniId){
		return kuniMst.param[kuniId-1].locationY;
	}

	/**
	 * 隣接する国ID
	 */
	public List<int> getMappingKuni(int kuniId){
		List<int> list = new List<int>();
		// mapping is a comma-separated id list, so a row "2,5" yields [2, 5].
		foreach (string id in kuniMst.param[kuniId-1].mapping.Split(',')) {
			list.Add(int.Parse(id));
		}
		return list;
	}

	public int getDaimyoId(int kuniId, int scenarioId){
		return kuniMst.param[kuniId-1].daimyoId;
	}

	/**
	 * fromからtoまでの国数。途中はdaimyoIdの国だけを通る。行けない時は99999
	 */
	public int getDistance(int fromKuniId, int toKuniId, int daimyoId, List<GvGKuni> listGvGKuni){
		// Ownership comes from listGvGKuni, not from the master, so the search follows the current
		// GvG holdings.
		Dictionary<int, int> kuniDaimyo = new Dictionary<int, int>();
		foreach (GvGKuni gvgKuni in listGvGKuni) {
			kuniDaimyo[gvgKuni.gvgKuniId] = gvgKuni.gvgDaimyoId;
		}
		Dictionary<int, int> distance = new Dictionary<int, int>();
		distance.Add(fromKuniId, 0);
		Queue<int> queue = new Queue<int>();
		queue.Enqueue(fromKuniId);
		while (queue.Count > 0) {
			int kuniId = queue.Dequeue();
			if (kuniId == toKuniId) {
				return distance[kuniId];
			}
			foreach (int nextKuniId in getMappingKuni(kuniId)) {
				// A neighbour is queued only once, when first seen, and only if daimyoId holds it.
				// So the destination must also be held by daimyoId unless it is the start.
				if (!distance.ContainsKey(nextKuniId) && kuniDaimyo[nextKuniId] == daimyoId) {
					distance.Add(nextKuniId, distance[kuniId] + 1);
					queue.Enqueue(nextKuniId);
				}
			}
		}
		return 99999;
	}
}
