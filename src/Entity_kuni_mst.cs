/*
 * Province master rows with a map location, a comma-separated list of adjacent province ids and
 * the starting daimyo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 国マスター (id 順)。mapping は隣接する国IDのカンマ区切り、daimyoId は開始時の大名。
/// </summary>
public class Entity_kuni_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string name;
        public string nameEng;
        public int locationX;
        public int locationY;
        public string mapping;
        public int daimyoId;
    }
}
