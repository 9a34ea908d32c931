/*
 * Scenario master rows with Japanese and English names, a year and a nextId field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シナリオマスター (id 0 から順)。
/// </summary>
public class Entity_scenario_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        /// <summary>
        /// Ids here start at 0, unlike the 1-based general and clan tables.
        /// </summary>
        public int id;
        public string name;
        public string nameEng;
        public int year;
        public int nextId;
    }
}
