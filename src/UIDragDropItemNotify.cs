using System;
using UnityEngine;

/// <summary>
/// A drag-and-drop item that tells its listeners what happens to it: a tap, the drag starting, an
/// item dragged over it, the drop (with the item it was dropped on, or null) and an aborted drag.
/// A dropped or aborted item goes back to where its drag started.
/// </summary>
public class UIDragDropItemNotify : UIDragDropItem
{
	public event Action<UIDragDropItem> OnTap;
	public event Action<UIDragDropItemNotify> OnDragging;
	public event Action<UIDragDropItemNotify> OnDraggedOver;
	public event Action<UIDragDropItemNotify, UIDragDropItemNotify> OnDragDropEnded;
	public event Action<UIDragDropItem> OnDragDropAborted;

	Vector3 m_startPosition;

	public bool Dragging
	{
		get { return mDragging; }
	}

	/// <summary>Cancels the running drag: no drop follows.</summary>
	public void AbortDrag()
	{
		if (!mDragging)
		{
			return;
		}
		mDragging = false;
		transform.localPosition = m_startPosition;
		if (OnDragDropAborted != null)
		{
			OnDragDropAborted(this);
		}
	}

	protected override void OnDragDropStart()
	{
		m_startPosition = transform.localPosition;
		base.OnDragDropStart();
		if (OnDragging != null)
		{
			OnDragging(this);
		}
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		if (!mDragging)
		{
			return;
		}
		UIDragDropItemNotify target = (surface != null) ? surface.GetComponentInParent<UIDragDropItemNotify>() : null;
		transform.localPosition = m_startPosition;
		base.OnDragDropRelease(surface);
		if (OnDragDropEnded != null)
		{
			OnDragDropEnded(this, target);
		}
	}

	// NGUI's message to the object under a dragged item.
	void OnDragOver(GameObject draggedObject)
	{
		if (OnDraggedOver != null)
		{
			OnDraggedOver(this);
		}
	}

	// NGUI's click: a press and release without a drag.
	void OnClick()
	{
		if (!mDragging && OnTap != null)
		{
			OnTap(this);
		}
	}
}
