/*
 * Serialized rows of the general master. BusyoInfoGet reads row id minus one, so row order must
 * match ids starting at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武将マスター (id 順)。hp〜spd は Lv1、max* は Lv100 の値。daimyoHst は主君がいない時の縁の大名。
/// </summary>
public class Entity_busyo_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string name;
        public string nameEng;
        public string rank;
        public string heisyu;
        /// <summary>
        /// 0 means the general has no lord.
        /// </summary>
        public int daimyoId;
        public int daimyoHst;
        public int senpouId;
        public int sakuId;
        public int hp;
        public int atk;
        public int dfc;
        public int spd;
        /// <summary>
        /// BusyoInfoGet's getMax methods return these values unchanged.
        /// </summary>
        public int maxHp;
        public int maxAtk;
        public int maxDfc;
        public int maxSpd;
    }
}
