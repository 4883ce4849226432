/// <summary>
/// The cameras a match switches between: the human player's eyes or the stadium view.
/// </summary>
public enum CameraType
{
	FirstPersonPlayer,
	StadiumCam
}
