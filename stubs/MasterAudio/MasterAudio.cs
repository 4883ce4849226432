// Stand-in of the DarkTonic MasterAudio audio device: nothing is heard; group volumes (1 until set) and the sounds started and stopped are kept for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		static readonly Dictionary<string, float> s_groupVolumes = new Dictionary<string, float>();

		// Names of the sounds started, in order, and of the sounds stopped.
		public static readonly List<string> SoundsPlayed = new List<string>();
		public static readonly List<string> SoundsStopped = new List<string>();

		// The MasterAudio object in the scene, if any.
		public static MasterAudio SafeInstance
		{
			get { return FindObjectOfType<MasterAudio>(); }
		}

		public static float GetGroupVolume(string sType)
		{
			float volume;
			return s_groupVolumes.TryGetValue(sType, out volume) ? volume : 1f;
		}

		public static void SetGroupVolume(string sType, float volumeLevel)
		{
			s_groupVolumes[sType] = volumeLevel;
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null)
		{
			SoundsPlayed.Add(sType);
			return true;
		}

		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null)
		{
			SoundsPlayed.Add(sType);
			return true;
		}

		public static void StopAllOfSound(string sType)
		{
			SoundsStopped.Add(sType);
		}

		internal static void ResetStandIn()
		{
			s_groupVolumes.Clear();
			SoundsPlayed.Clear();
			SoundsStopped.Clear();
		}
	}
}
