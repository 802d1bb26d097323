/*
 * Parses one resource table row from JSON. Scalar fields get fixed defaults when their key is
 * missing. The comma-separated parts, meshName and materials strings are split into fixed-size
 * arrays, and unused slots are padded. TablePool.LoadFormBundle creates these with new() and calls
 * init once per row. MainTest reads path, partType, meshName, parts and materials to load avatar
 * bundles.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LantaVio.Table
{
    public class Res : TableBase
    {

        private string _path;
        private int _partType;
        private string _icon;
        private int _name;
        private int _title;
        private int _desc;
        private int _version;
        private string _icon2;
        private int _cid;
        /// <summary>
        /// Fixed lengths: parts always has 11 slots, meshName 7 and materials 2; init fills every
        /// slot, and the getters return these same arrays.
        /// </summary>
        private int[] _parts = new int[11];
        private string[] _meshName = new string[7];
        private int[] _materials = new int[2];

        public Res()
            : base()
        {
            
        }

        public string path
        {
            get
            {
                return _path;
            }
        }

        public int partType
        {
            get
            {
                return _partType;
            }
        }

        public int[] parts
        {
            get
            {
                return _parts;
            }
        }

        public string[] meshName
        {
            get
            {
                return _meshName;
            }
        }

        public int[] materials
        {
            get
            {
                return _materials;
            }
        }

        public string icon
        {
            get
            {
                return _icon;
            }
        }

        public int name
        {
            get
            {
                return _name;
            }
        }

        public int title
        {
            get
            {
                return _title;
            }
        }

        public int desc
        {
            get
            {
                return _desc;
            }
        }

        public int version
        {
            get
            {
                return _version;
            }
        }

        public string icon2
        {
            get
            {
                return _icon2;
            }
        }

        public int cid
        {
            get
            {
                return _cid;
            }
        }

        public override void init(JObject json)
        {
            // base.init runs first, so the row's id is set before any other field is read, and a
            // row with no "id" throws here.
            base.init(json);

            // path, icon and icon2 become the empty string when their keys are absent.
            if (null == json["path"])
            {
                _path = string.Empty;
            }
            else
            {
                _path = json["path"].ToString();
            }

            // A missing partType is -1, but a present non-integer value parses to 0 because
            // TryParse sets its out value to 0 on failure; name, title and desc behave the same
            // way.
            if (null == json["partType"])
            {
                _partType = -1;
            }
            else
            {
                int.TryParse(json["partType"].ToString(), out _partType);
            }

            if (null != json["parts"])
            {
                // Entries beyond 11 are ignored and missing ones become -1; for example "3,5"
                // gives parts [3, 5, -1, ..., -1]. An empty string still splits into one empty
                // entry, which parses to 0.
                int count = json["parts"].ToString().Split(new char[] { ',' }).Length;

                for (int i = 0; i < 11; i++)
                {
                    if (i < count)
                    {
                        // The string is split again for each slot; a non-integer entry becomes 0,
                        // not -1.
                        int.TryParse(json["parts"].ToString().Split(new char[] { ',' })[i], out _parts[i]);
                    }
                    else
                    {
                        _parts[i] = -1;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 11; i++)
                {
                    _parts[i] = -1;
                }
            }
            
            if (null != json["meshName"])
            {
                // Same padding rule with empty strings: "body,arm" gives ["body", "arm", "", "",
                // "", "", ""], and entries past 7 are dropped.
                int count = json["meshName"].ToString().Split(new char[] { ',' }).Length;

                for (int i = 0; i < 7; i++)
                {
                    if (i < count)
                    {
                        _meshName[i] = json["meshName"].ToString().Split(new char[] { ',' })[i].ToString();
                    }
                    else
                    {
                        _meshName[i] = string.Empty;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 7; i++)
                {
                    _meshName[i] = string.Empty;
                }
            }

            
            // Unlike parts, unused materials slots are 0, not -1; MainTest uses materials[0] as a
            // Res key for the body material.
            if (null != json["materials"])
            {
                int count = json["materials"].ToString().Split(new char[] { ',' }).Length;

                for (int i = 0; i < 2; i++)
                {
                    if (i < count)
                    {
                        int.TryParse(json["materials"].ToString().Split(new char[] { ',' })[i], out _materials[i]);
                    }
                    else
                    {
                        _materials[i] = 0;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    _materials[i] = 0;
                }
            }

            
            if (null == json["icon"])
            {
                _icon = string.Empty;
            }
            else
            {
                _icon = json["icon"].ToString();
            }

            if (null == json["name"])
            {
                _name = -1;
            }
            else
            {
                int.TryParse(json["name"].ToString(), out _name);
            }

            if (null == json["title"])
            {
                _title = -1;
            }
            else
            {
                int.TryParse(json["title"].ToString(), out _title);
            }

            if (null == json["desc"])
            {
                _desc = -1;
            }
            else
            {
                int.TryParse(json["desc"].ToString(), out _desc);
            }

            // version and cid default to 0 when absent, whereas name, title and desc default to
            // -1.
            if (null == json["version"])
            {
                _version = 0;
            }
            else
            {
                int.TryParse(json["version"].ToString(), out _version);
            }

            if (null == json["icon2"])
            {
                _icon2 = string.Empty;
            }
            else
            {
                _icon2 = json["icon2"].ToString();
            }

            if (null == json["cid"])
            {
                _cid = 0;
            }
            else
            {
                int.TryParse(json["cid"].ToString(), out _cid);
            }
            
         }
           
    }

}  // end 
