/*
 * Base for table rows: it reads the row's "id" into the integer id, or keeps it as the string
 * strId when it is not an integer.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LantaVio.Table
{
    /// <summary>
    /// 表格类
    /// </summary>
    public class TableBase
    {
        
        private int _id;
        private string _strId;

        public TableBase()
        {
            
        }

        #region 属性
        /// <summary>
        /// ID
        /// </summary>
        public int id
        {
            get
            {
                return _id;
            }
        }

        public string strId
        {
            get
            {
                return _strId;
            }
        }
        #endregion

        #region public function
        /// <summary>
        /// 从Json数据初始化
        /// </summary>
        public virtual void init(JObject json)
        {
            // A non-integer id leaves _id at 0, so all such rows share key 0 in TablePool and only
            // the first is kept; a missing "id" makes ToString throw on null.
            if (!int.TryParse(json["id"].ToString(), out _id))
            {
                _strId = json["id"].ToString();
            }
        }

        #endregion
    }

}  // end 
