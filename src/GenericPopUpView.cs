/// <summary>
/// The game's general popup: one or two buttons, a message and a callback with the button pressed.
/// It is the tactics popup under its general name.
/// </summary>
public class GenericPopUpView : TacticsInfoPopUpView
{
}
