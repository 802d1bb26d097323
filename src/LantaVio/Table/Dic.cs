/*
 * Table row holding one CN string read after the base fields; a missing CN becomes an empty string
 * instead of null.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace LantaVio.Table
{
    public class Dic : TableBase //敏感字表结构
    {
        private string _CN;

        public string CN
        {
            get { return _CN; }
        }

        public override void init(JObject json)
        {
            base.init(json);
            if (json["CN"] == null)
            {

                _CN = string.Empty;

            }
            else
            {
                _CN = json["CN"].ToString();
            }

        }
    }
}
