// Stand-in for NGUI (event listener, NGUITools, EventDelegate).
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	// NGUI delivers a tap as SendMessage("OnClick") to the tapped object.
	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go) go.SetActive(state);
	}

	public static GameObject AddChild(GameObject parent)
	{
		return AddChild(parent, null);
	}

	/// <summary>A new child of parent: a copy of prefab, or an empty GameObject when prefab is null.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject("GameObject");
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>A root "UI Root" (UIRoot, UIPanel) with a child "Camera" (Camera); returns the panel.</summary>
	public static UIPanel CreateUI(bool advanced3D, int layer)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		UIPanel panel = root.AddComponent<UIPanel>();
		GameObject cam = new GameObject("Camera");
		cam.transform.parent = root.transform;
		cam.AddComponent<Camera>();
		return panel;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;
	readonly bool mOneShot;

	EventDelegate(Callback callback, bool oneShot)
	{
		mCallback = callback;
		mOneShot = oneShot;
	}

	/// <summary>Adds callback to list unless it is there already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		foreach (EventDelegate d in list)
			if (d.mCallback == callback) return d;
		EventDelegate added = new EventDelegate(callback, oneShot);
		list.Add(added);
		return added;
	}

	/// <summary>Runs every callback of list in order; one-shot ones are removed as they run.</summary>
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d.mOneShot) list.Remove(d);
			if (d.mCallback != null) d.mCallback();
		}
	}
}
