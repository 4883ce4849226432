using UnityEngine;

/// <summary>
/// The main menu's tutorial overlay on the 3D team; the team view only holds a reference to it.
/// </summary>
public class TutorialMainMenuViewManager : MonoBehaviour
{
}
