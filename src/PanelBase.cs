using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every UI panel. UIControl adds the panel component to the panel's root object and
/// calls Init; sub-objects are looked up once by child path and remembered.
/// </summary>
public class PanelBase : MonoBehaviour
{
#region FiledMember
    // child path -> its Transform, filled by AddSubObject
    private Dictionary<string, Transform> subObjectDic = new Dictionary<string, Transform>();
#endregion

#region Method
    /// <summary>
    /// Starts the panel with no remembered sub-objects; overrides call it first.
    /// </summary>
    public virtual void Init()
    {
        subObjectDic.Clear();
    }

    public virtual void Show(bool active = true)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Deactivates the panel.
    /// </summary>
    public virtual void Hide(bool disable)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the child at path (e.g. "Part/DressBtn"), remembers it and returns its T component
    /// (Transform included). Logs and returns null when the child or the component is missing.
    /// </summary>
    public T AddSubObject<T>(string path) where T : Component
    {
        Transform child = transform.Find(path);
        if (null == child)
        {
            LogManager.Log(name + ": no child " + path, LogType.Error);
            return null;
        }
        subObjectDic[path] = child;
        T component = child.GetComponent<T>();
        if (null == component)
        {
            LogManager.Log(name + ": no " + typeof(T).Name + " on " + path, LogType.Error);
        }
        return component;
    }

    /// <summary>
    /// Returns the T component of a child added with AddSubObject; a path not added yet is looked
    /// up under the panel. Null when missing.
    /// </summary>
    public T FindSubObject<T>(string path) where T : Component
    {
        Transform child;
        if (!subObjectDic.TryGetValue(path, out child))
        {
            child = transform.Find(path);
        }
        return null == child ? null : child.GetComponent<T>();
    }
#endregion
}
