// Working replacement of NGUI's layout helpers (NGUITools, UIGrid, UIScrollView, UICenterOnChild, UIDragDropItem): they move transforms as NGUI does, without drawing.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	// NGUI's compatibility mode: activating an object whose children are all inactive activates them too.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else SetActiveSelf(go, false);
	}

	static void Activate(Transform t)
	{
		SetActiveSelf(t.gameObject, true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++)
			Activate(t.GetChild(i));
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go.activeSelf != state) go.SetActive(state);
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(go, parent);
		return go;
	}

	// Instantiates the prefab under the parent with an identity local transform.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
	}

	// A destroyed GameObject leaves its parent at once, so grids no longer list it.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public OnReposition onReposition;

	// A new list of the child transforms each call.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			list.Add(transform.GetChild(i));
		}
		return list;
	}

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}

	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.parent = null;
		Reposition();
		return true;
	}

	// Lays the children out one cell apart, in a row (Horizontal) or a column going down (Vertical).
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, 0f, z) : new Vector3(0f, -cellHeight * i, z);
		}
		if (onReposition != null) onReposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPosition;
	bool mStarted;

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (mStarted) return;
		mStarted = true;
		mStartPosition = transform.localPosition;
	}

	internal Vector3 startPosition { get { Remember(); return mStartPosition; } }

	// Scrolls back to the start: the view's content returns to where it was when the view woke.
	public void ResetPosition()
	{
		transform.localPosition = startPosition;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public delegate void OnFinished();

	public OnCenterCallback onCenter;
	public OnFinished onFinished;

	public GameObject centeredObject { get; private set; }

	// Scrolls the parent scroll view so that the target sits where the view's centre was at the start.
	public void CenterOn(Transform target)
	{
		UIScrollView view = null;
		for (Transform t = transform; t != null && view == null; t = t.parent)
			view = t.GetComponent<UIScrollView>();
		if (view != null && target != null)
		{
			Transform vt = view.transform;
			Vector3 centre = vt.parent != null ? vt.parent.TransformPoint(view.startPosition) : view.startPosition;
			vt.position += centre - target.position;
		}
		centeredObject = target != null ? target.gameObject : null;
		if (onCenter != null) onCenter(centeredObject);
		if (onFinished != null) onFinished();
	}
}

public class UIDragDropItem : MonoBehaviour
{
	protected bool mDragging;

	// Host drivers: what UICamera's press, drag and release do.
	public void StartDragging()
	{
		OnDragDropStart();
	}

	public void Drag(Vector2 delta)
	{
		OnDragDropMove(delta);
	}

	public void StopDragging(GameObject surface)
	{
		OnDragDropRelease(surface);
		mDragging = false;
	}

	protected virtual void OnDragDropStart()
	{
		mDragging = true;
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		OnDragDropEnd();
	}

	protected virtual void OnDragDropEnd()
	{
		mDragging = false;
	}
}
