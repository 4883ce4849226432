using UnityEngine;

/// <summary>
/// Owns the notifications shown over any screen, such as the generic popup.
/// </summary>
public class InGameNotificationManager : MonoSingleton<InGameNotificationManager>
{
	[SerializeField]
	private GenericPopUpView m_genericPopUp;

	public GenericPopUpView GenericPopUp
	{
		get { return m_genericPopUp; }
	}

	private void Awake()
	{
		Instance = this;
	}
}
