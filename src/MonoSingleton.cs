using UnityEngine;

/// <summary>
/// Base of the game's managers: one instance per scene, reached through Instance.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	public static T Instance { get; protected set; }

	public static bool IsInitialized
	{
		get { return Instance != null; }
	}
}
