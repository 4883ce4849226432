using UnityEngine;

/// <summary>
/// The shooting player's panel; hidden when an active chance starts.
/// </summary>
public class ShootingPlayerView : MonoBehaviour
{
	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
