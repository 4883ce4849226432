// Part of the engine stand-in's host API: clears the library stand-ins' static state when the host resets the engine.
namespace UnityEngine
{
	internal static class LibraryStandIns
	{
		internal static void Reset()
		{
			Parse.ParseStandIn.Reset();
			DarkTonic.MasterAudio.MasterAudio.ResetStandIn();
			global::Everyplay.ResetStandIn();
			UIButton.current = null;
			UIProgressBar.current = null;
			UIInput.current = null;
			UITweener.current = null;
		}
	}
}
