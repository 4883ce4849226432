using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3D player shown on a detail view, filmed by its own camera: it plays a clip and can show
/// injury markers (props switched on and a highlight on a bone).
/// </summary>
public class PlayerPreviewView : MonoBehaviour
{
	[SerializeField] Camera m_camera;
	[SerializeField] Animation m_animation;
	[SerializeField] Transform m_modelRoot;

	List<GameObject> m_activeProps = new List<GameObject>();
	List<GameObject> m_highlights = new List<GameObject>();

	public void SetBGColor(Color color)
	{
		m_camera.backgroundColor = color;
	}

	/// <summary>
	/// Plays the clip (the markers' default when none is given; a marker's own clip overrides both)
	/// and shows every marker whose props or bone the model has.
	/// </summary>
	public void Show(string clip, InjuryMarkers injuryMarkers)
	{
		ClearMarkers();
		NGUITools.SetActiveSelf(gameObject, true);

		if (injuryMarkers != null)
		{
			if (string.IsNullOrEmpty(clip))
			{
				clip = injuryMarkers.DefaultAnimation;
			}
			foreach (InjuryMarkerMapping mapping in injuryMarkers.InjuryMarkerMappings ?? new InjuryMarkerMapping[0])
			{
				ShowMarker(mapping, injuryMarkers.InjuryHighlightPrefab);
				if (!string.IsNullOrEmpty(mapping.Animation))
				{
					clip = mapping.Animation;
				}
			}
		}
		m_animation.Play(clip);
	}

	public void Hide()
	{
		ClearMarkers();
		NGUITools.SetActiveSelf(gameObject, false);
	}

	void ShowMarker(InjuryMarkerMapping mapping, GameObject highlightPrefab)
	{
		foreach (string propName in mapping.PropsToActivate ?? new string[0])
		{
			Transform prop = FindInModel(m_modelRoot, propName);
			if (prop != null)
			{
				prop.gameObject.SetActive(true);
				m_activeProps.Add(prop.gameObject);
			}
		}

		Transform bone = FindInModel(m_modelRoot, mapping.BonePart);
		if (bone != null && highlightPrefab != null)
		{
			GameObject highlight = Instantiate(highlightPrefab, bone);
			highlight.transform.localPosition = mapping.HighlightOffset;
			m_highlights.Add(highlight);
		}
	}

	void ClearMarkers()
	{
		foreach (GameObject prop in m_activeProps)
		{
			prop.SetActive(false);
		}
		foreach (GameObject highlight in m_highlights)
		{
			Destroy(highlight);
		}
		m_activeProps.Clear();
		m_highlights.Clear();
	}

	// Bones and props sit anywhere under the model.
	static Transform FindInModel(Transform parent, string childName)
	{
		if (string.IsNullOrEmpty(childName))
		{
			return null;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			Transform found = (child.name == childName) ? child : FindInModel(child, childName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
