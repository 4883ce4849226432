// Stand-in of the Everyplay screen-recording service: nothing is recorded; the recording state is a flag.
using UnityEngine;

public class Everyplay : MonoBehaviour
{
	static bool s_recording;

	// Every device can record in the stand-in.
	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return s_recording;
	}

	public static void StartRecording()
	{
		s_recording = true;
	}

	internal static void ResetStandIn()
	{
		s_recording = false;
	}
}
