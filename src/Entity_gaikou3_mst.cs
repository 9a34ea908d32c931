/*
 * Holds another ScriptableObject table of serializable Param rows, each pairing a daimyoId with
 * int fields for the daimyo numbers listed. This set runs from 1 to 87 with gaps: 2 through 16 are
 * absent, so those numbers have no field at all. Code reading a column must name its field,
 * because numbers do not map to positions. The class stores values only.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entity_gaikou3_mst : ScriptableObject
{
    /// <summary>
    /// Initialized empty, so iterating an unfilled asset runs zero times.
    /// </summary>
    public List<Param> param = new List<Param>();

    [System.Serializable]
    public class Param
    {
        /// <summary>
        /// Duplicate daimyoId values would be kept as separate rows; nothing here enforces unique
        /// ids.
        /// </summary>
        public int daimyoId;
        /// <summary>
        /// An int that Unity never set reads as 0, so a stored zero and a missing value look the
        /// same.
        /// </summary>
        public int daimyo1;
        public int daimyo17;
        public int daimyo20;
        public int daimyo23;
        public int daimyo24;
        public int daimyo25;
        public int daimyo27;
        public int daimyo28;
        public int daimyo30;
        public int daimyo38;
        public int daimyo40;
        public int daimyo45;
        public int daimyo46;
        public int daimyo47;
        public int daimyo48;
        public int daimyo50;
        public int daimyo52;
        public int daimyo54;
        public int daimyo56;
        public int daimyo58;
        public int daimyo59;
        public int daimyo60;
        public int daimyo62;
        public int daimyo63;
        public int daimyo64;
        public int daimyo65;
        public int daimyo67;
        public int daimyo68;
        public int daimyo69;
        public int daimyo70;
        public int daimyo71;
        public int daimyo72;
        public int daimyo73;
        public int daimyo74;
        public int daimyo76;
        public int daimyo77;
        public int daimyo78;
        public int daimyo79;
        public int daimyo80;
        public int daimyo81;
        public int daimyo83;
        public int daimyo84;
        public int daimyo85;
        public int daimyo87;
    }
}
