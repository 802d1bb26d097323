/*
 * Table row that copies integer fields c14–c19 and c21–c39 into a 40-slot array, each at the index
 * matching its key's number; slots 0 to 13 and 20 stay 0.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace LantaVio.Table
{
    public class Clash : TableBase
    {
        private int[] _clashparts = new int[40];

        public int[] clashparts
        {
            get { return _clashparts; }
        }

        public override void init(JObject json)
        {
            base.init(json);
            for (int i = 14; i < 20; i++)
            {
                // A missing key makes the indexer return null and ToString throws.
                _clashparts[i] = int.Parse(json["c" + i.ToString()].ToString());
            }
            for (int i = 21; i < 40; i++)
            {
                _clashparts[i] = int.Parse(json["c" + i.ToString()].ToString());
            }
        }

    }
}
