using UnityEngine;

/// <summary>
/// One of the 22 blobs that MatchSimulator moves over the pitch: a body coloured by its kit.
/// </summary>
public class BlobPlayer : MonoBehaviour
{
	/// <summary>
	/// Gives the body the kit material and puts the blob under the players' container.
	/// </summary>
	public void SetupBlobPlayer(Material kitMaterial, Transform container)
	{
		GetComponentInChildren<Renderer>().material = kitMaterial;
		transform.parent = container;
	}

	public void SetIsActive(bool isActive)
	{
		gameObject.SetActive(isActive);
	}
}
