using UnityEngine;

/// <summary>
/// One main menu screen: the contents MainMenuManager shows or hides as a whole.
/// </summary>
public class ScreenView : MonoBehaviour
{
	[SerializeField]
	private MainMenuManager.MainMenuScreens m_screenID;

	[SerializeField]
	private GameObject[] m_contents;

	public MainMenuManager.MainMenuScreens ScreenID
	{
		get { return m_screenID; }
	}

	public void ToggleContents(bool isVisible)
	{
		foreach (GameObject content in m_contents)
		{
			NGUITools.SetActiveSelf(content, isVisible);
		}
	}
}
