/*
 * The line each general speaks when using a tactic, in Japanese, English and Simplified Chinese,
 * with one row per general id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武将の戦法発動時の台詞 (武将 id 順)。
/// </summary>
public class Entity_serihu_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string senpouMsg;
        public string senpouMsgEng;
        public string senpouMsgSChn;
    }
}
