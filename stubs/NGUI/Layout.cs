// Stand-in for NGUI (grid, scroll view, centering, spin): layout kept as plain positions, no input.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	const float cellWidth = 200f;

	/// <summary>Set true to lay out the active children in a row at the next Update.</summary>
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child || !child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(i++ * cellWidth, 0f, 0f);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	UICenterOnChild mCenterOnChild;

	/// <summary>The UICenterOnChild under this scroll view (inactive ones too), unless one was assigned.</summary>
	public UICenterOnChild centerOnChild
	{
		get
		{
			if (mCenterOnChild == null)
			{
				UICenterOnChild[] found = GetComponentsInChildren<UICenterOnChild>(true);
				if (found.Length > 0) mCenterOnChild = found[0];
			}
			return mCenterOnChild;
		}
		set { mCenterOnChild = value; }
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
	}
}

public class SpinWithMouse : MonoBehaviour
{
	public Transform target;
}
