using System.Collections.Generic;

/// <summary>
/// One match chance as the user played it: the device, the chance and when.
/// </summary>
public class UserActionInput
{
	public string m_userDeviceName;
	public string m_matchChanceId;
	public string m_timeStamp;

	public Dictionary<string, object> ToDictionary()
	{
		return new Dictionary<string, object>
		{
			{ "userDeviceName", m_userDeviceName },
			{ "matchChanceId", m_matchChanceId },
			{ "timeStamp", m_timeStamp }
		};
	}
}
