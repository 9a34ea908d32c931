using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 策マスター (id 順)。効果値は effect + effectUp * (策Lv - 1)。item は南蛮アイテムの番号 (-1 はなし)。
/// </summary>
public class Entity_saku_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string name;
        public string nameEng;
        public string exp;
        public string expEng;
        public int effect;
        public int effectUp;
        public int item;
    }
}
