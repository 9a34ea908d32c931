/*
 * Has the same shape as the other row tables: a ScriptableObject list of serializable Param rows,
 * each a daimyoId plus one int per named daimyo number. Its numbered fields form a different,
 * gapped set: 7, 17, 19 through 31, then selected numbers from 38 to 86. A column present in one
 * table may therefore be absent here.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entity_gaikou2_mst : ScriptableObject
{
    /// <summary>
    /// Defaults to empty, so callers get zero rows, not null, before data is added.
    /// </summary>
    public List<Param> param = new List<Param>();

    [System.Serializable]
    public class Param
    {
        public int daimyoId;
        /// <summary>
        /// Unity matches stored values by field name, so renaming a field drops its saved value
        /// from existing assets.
        /// </summary>
        public int daimyo7;
        public int daimyo17;
        public int daimyo19;
        public int daimyo20;
        public int daimyo21;
        public int daimyo22;
        public int daimyo23;
        public int daimyo24;
        public int daimyo25;
        public int daimyo26;
        public int daimyo27;
        public int daimyo28;
        public int daimyo29;
        public int daimyo30;
        public int daimyo31;
        public int daimyo38;
        public int daimyo39;
        public int daimyo40;
        public int daimyo41;
        public int daimyo42;
        public int daimyo45;
        public int daimyo46;
        public int daimyo47;
        public int daimyo48;
        public int daimyo49;
        public int daimyo51;
        public int daimyo53;
        public int daimyo55;
        public int daimyo57;
        public int daimyo61;
        public int daimyo63;
        public int daimyo64;
        public int daimyo66;
        public int daimyo67;
        public int daimyo68;
        public int daimyo71;
        public int daimyo75;
        public int daimyo76;
        public int daimyo86;
    }
}
