using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message rows: the message id and its Japanese text. Texts that callers fill with string.Format
/// hold {0}, {1}, ... for their arguments.
/// </summary>
public class Entity_message_mst : ScriptableObject {
    public List<Param> param = new List<Param>();
    [Serializable]
    public class Param {
        public int id;
        public string message;
    }
}
