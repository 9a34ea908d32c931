/*
 * Tactic master rows: a type string, names and effect texts in Japanese, English and Simplified
 * Chinese, the float values each, ratio and term, a sea flag, and per-level effect values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦法マスター (id 順)。lv1〜lv20 は戦法レベルごとの効果値。
/// </summary>
public class Entity_senpou_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string typ;
        public string name;
        public string nameEng;
        public string nameSChn;
        public string effection;
        public string effectionEng;
        public string effectionSChn;
        public float each;
        public float ratio;
        public float term;
        public bool onlySeaFlg;
        /// <summary>
        /// Levels are separate fields from lv1 to lv20, so a level above 20 needs both a new field
        /// and matching asset data.
        /// </summary>
        public int lv1;
        public int lv2;
        public int lv3;
        public int lv4;
        public int lv5;
        public int lv6;
        public int lv7;
        public int lv8;
        public int lv9;
        public int lv10;
        public int lv11;
        public int lv12;
        public int lv13;
        public int lv14;
        public int lv15;
        public int lv16;
        public int lv17;
        public int lv18;
        public int lv19;
        public int lv20;
    }
}
