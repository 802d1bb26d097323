using UnityEngine;


/// <summary>
/// 换装 功能
/// </summary>
public class ChangeCloth : MonoBehaviour
{

    public GameObject female;
    public GameObject head;
    public GameObject hand;
    public GameObject foot;
    public GameObject hair;
    public GameObject cloth;
    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// GUI显示
    /// </summary>
    void OnGUI()
    {
    }
}
