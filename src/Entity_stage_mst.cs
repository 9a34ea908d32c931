/*
 * Stage rows have no single id field; each row is identified by kuniId together with stageId, so a
 * lookup has to match both values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージマスター。国ごとに stageId 1〜10 (10 は本城)。map は合戦マップ、mapSpecial は GvGConsts.MapSpecial (0 はなし)。
/// </summary>
public class Entity_stage_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int kuniId;
        public int stageId;
        public string name;
        public string nameEng;
        public int map;
        public int mapSpecial;
    }
}
