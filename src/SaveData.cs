/*
 * Plain data holders: SaveData keeps a growable list of records, each storing fuel, a position,
 * three rotation floats and an integer.
 */
using System.Collections.Generic;
using UnityEngine;


namespace NSR50
{
    public class SaveData
    {
        /// <summary>
        /// Initialized empty, so a new SaveData starts with zero records rather than null.
        /// </summary>
        public List<SaveDataList> save = new List<SaveDataList>();
    }

    public class SaveDataList
    {
        public float fuel;
        public Vector3 pos;
        public float rotX;
        public float rotY;
        public float rotZ;
        public int fueltap;
    }


}
