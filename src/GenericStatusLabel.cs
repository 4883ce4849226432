using UnityEngine;

/// <summary>
/// A one-line status message over the menu (for example a store request's progress). Show is
/// static: it drives the label placed in the scene, and writes the message to the log too.
/// </summary>
public class GenericStatusLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel m_label;

	[SerializeField]
	private GameObject m_inputBlocker;

	private static GenericStatusLabel s_instance;

	private void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// Shows (or hides) text; while it shows, the blocker stops input if asked. A positive duration
	/// hides it after that many seconds, zero keeps it until the next Show.
	/// </summary>
	public static void Show(string text, bool isVisible, bool blocksInput, float duration)
	{
		Debug.Log("Status: " + text);

		if (s_instance != null)
		{
			s_instance.Display(text, isVisible, blocksInput, duration);
		}
	}

	private void Display(string text, bool isVisible, bool blocksInput, float duration)
	{
		CancelInvoke("Hide");
		m_label.text = text;
		NGUITools.SetActiveSelf(m_label.gameObject, isVisible);
		NGUITools.SetActiveSelf(m_inputBlocker, isVisible && blocksInput);

		if (isVisible && duration > 0f)
		{
			Invoke("Hide", duration);
		}
	}

	private void Hide()
	{
		NGUITools.SetActiveSelf(m_label.gameObject, false);
		NGUITools.SetActiveSelf(m_inputBlocker, false);
	}
}
