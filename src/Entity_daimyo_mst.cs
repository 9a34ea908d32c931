/*
 * Clan master rows, read by Daimyo at index id minus one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大名マスター (id 順)。busyoId は党首武将、色は 0〜255。
/// </summary>
public class Entity_daimyo_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string clanName;
        public string clanNameEng;
        public int busyoId;
        /// <summary>
        /// Daimyo's getColor methods return these ints as floats without scaling.
        /// </summary>
        public int colorR;
        public int colorG;
        public int colorB;
    }
}
