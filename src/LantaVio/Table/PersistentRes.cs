/*
 * Holds one row of a table that describes a stored resource, filled from a JSON object by init; a
 * field whose key is absent keeps its default of 0 or null.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LantaVio.Table
{
    public class PersistentRes : TableBase
    {
        
        /// <summary>
        /// Shadows TableBase's id: init parses the same "id" key into both, so they agree, but
        /// TablePool keys rows by the TableBase one.
        /// </summary>
        private int _id;
        private string _name;
        private int _version;
        private int _fileSize;
        private string _CRC32;

        public PersistentRes()
            : base()
        {
            
        }

        public int id
        {
            get
            {
                return _id;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
        }

        public int version
        {
            get
            {
                return _version;
            }
        }

        public int fieSize
        {
            get
            {
                return _fileSize;
            }
        }

        public string CRC32
        {
            get
            {
                return _CRC32;
            }
        }

        public override void init(JObject json)
        {
            base.init(json);

            if (null != json["id"])
            {
                // int.TryParse writes 0 when the text is not an integer, so a bad value reads as
                // 0, the same as a missing one.
                int.TryParse(json["id"].ToString(), out _id);
            }

            // Keys here are capitalized (Name, Version, FileSize), unlike the lowercase keys Res
            // reads.
            if (null != json["Name"])
            {
                _name = json["Name"].ToString();
            }

            if (null != json["Version"])
            {
                int.TryParse(json["Version"].ToString(), out _version);
            }

            if (null != json["FileSize"])
            {
                int.TryParse(json["FileSize"].ToString(), out _fileSize);
            }

            if (null != json["CRC32"])
            {
                _CRC32 = json["CRC32"].ToString();
            }

        }
           
    }

}  // end 
