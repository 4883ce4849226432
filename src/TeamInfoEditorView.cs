using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug editor of the kits: the passive team's and the goalkeeper's kit info it stores are used
/// by a debug match chance (keys shirtColor, shirtSecondColor, shortsColor, socksColor as hex
/// colours, patternIndex as a number).
/// </summary>
public class TeamInfoEditorView : MonoBehaviour
{
	public static Dictionary<string, object> m_passiveTeamKitInfoDebugOnly = new Dictionary<string, object>();
	public static Dictionary<string, object> m_goalkeeperKitInfoDebugOnly = new Dictionary<string, object>();
}
