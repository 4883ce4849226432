/// <summary>
/// Kind of a goalkeeper save option (GoalieAnimSettingsBase.Type).
/// </summary>
public enum GOAIE_ANIM_SETTING_TYPE
{
	DIVE
}
