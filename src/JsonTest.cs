using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Logs each top-level key of a fixed JSON string and its value; with this input one line, the key
/// "dk".
/// </summary>
public class JsonTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        string testJson = "{\"dk\": {\"sex\":1}}";

        Debug.Log(testJson);

        JObject jo = (JObject)JsonConvert.DeserializeObject(testJson);

        foreach (var key in jo)
        {
            Debug.Log(key.Key + " - " + key.Value.ToString());
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

}
