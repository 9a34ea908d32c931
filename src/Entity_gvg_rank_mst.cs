/*
 * ScriptableObject asset holding rank rows, each pairing an id and rank label with kunkou
 * thresholds and a maxChildHp value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_gvg_rank_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string rank;
        public int needKunkou;
        public int totalKunkou;
        public int maxChildHp;
    }
}
