/*
 * Stores a table of integer rows as a Unity ScriptableObject, so the data lives in an asset rather
 * than being built in code. Each row is a Param holding a daimyoId and one int field per listed
 * daimyo number. The numbers skip some values, for example 2 to 4 and 35. The class only holds
 * values; it does no lookup or validation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entity_gaikou1_mst : ScriptableObject
{
    /// <summary>
    /// Starts as an empty list, so an asset with no rows reads as zero entries rather than null.
    /// </summary>
    public List<Param> param = new List<Param>();

    /// <summary>
    /// Without this attribute Unity would not serialize Param rows inside the asset's list.
    /// </summary>
    [System.Serializable]
    public class Param
    {
        /// <summary>
        /// Nothing ties daimyoId to a position, so finding one id's row means scanning param.
        /// </summary>
        public int daimyoId;
        public int daimyo1;
        public int daimyo5;
        public int daimyo6;
        public int daimyo7;
        public int daimyo8;
        public int daimyo10;
        public int daimyo12;
        public int daimyo13;
        public int daimyo14;
        public int daimyo15;
        public int daimyo16;
        public int daimyo17;
        public int daimyo18;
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
        public int daimyo32;
        public int daimyo33;
        public int daimyo34;
        public int daimyo36;
        public int daimyo37;
        public int daimyo38;
        public int daimyo39;
        public int daimyo40;
        public int daimyo41;
        public int daimyo42;
        public int daimyo43;
        public int daimyo44;
        public int daimyo45;
        public int daimyo46;
        public int daimyo47;
        public int daimyo48;
    }
}
