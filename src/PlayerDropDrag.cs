/*
 * Lets a dragged item swap places with a surface tagged "player_view": on release over one, the
 * item takes the surface's position and the surface moves to where the drag began.
 */
using UnityEngine;

public class PlayerDropDrag : UIDragDropItem 
{
	[SerializeField] Collider m_collider;

	Vector3 m_originalPos;

	protected override void OnDragDropStart ()
	{
		base.OnDragDropStart ();
		m_collider.enabled = false;
		m_originalPos = transform.position;
	}

	protected override void OnDragDropRelease (GameObject surface)
	{
		if( surface!= null && surface.CompareTag("player_view"))
		{
			transform.position = surface.transform.position;
			surface.transform.position = m_originalPos;
		}
		m_collider.enabled = true;
		base.OnDragDropRelease (surface);
	}
}
