// Plain stand-in of the Unity engine: legacy Animation with named clips and states (times advance each frame; no pose is applied), AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>
		/// The length can be set here and starts at one second; in Unity it is read-only and comes
		/// from the clip's curves.
		/// </summary>
		public float length { get; set; } = 1;
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float length => clip.length;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool isPlaying => m_states.Exists(s => s.enabled);
		public AnimationState this[string name] => m_states.Find(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.RemoveAll(s => s.name == newName);
			m_states.Add(new AnimationState { clip = clip, name = newName });
			if (this.clip == null) this.clip = clip;
		}
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public bool IsPlaying(string name) => this[name]?.enabled == true;

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null) { Debug.LogWarning($"The animation state {name} could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in m_states) if (s != state) { s.enabled = false; s.time = 0; }
			if (!state.enabled) state.time = 0;
			state.enabled = true;
			return true;
		}
		/// <summary>Fades are not blended: the named clip plays at once, the others stop.</summary>
		public void CrossFade(string name, float fadeLength = 0.3f) => Play(name);
		public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0; } }
		/// <summary>Unity applies the states' current poses to the bones here; the stand-in has no bones, the states keep their times.</summary>
		public void Sample() { }

		internal void Advance(float dt)
		{
			foreach (AnimationState s in m_states)
			{
				if (!s.enabled) continue;
				s.time += dt;
				// Every state stops and rewinds once it reaches its length, because wrap modes are
				// not modelled; in Unity, a clip set to Loop keeps playing.
				if (s.time >= s.length) { s.enabled = false; s.time = 0; }
			}
		}

		internal void CopyClips(Animation from)
		{
			m_states.Clear();
			foreach (AnimationState s in from.m_states)
				m_states.Add(new AnimationState { clip = s.clip, name = s.name });
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Keys sorted by time; Evaluate is linear between keys and clamped outside them.</summary>
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;
		public AnimationCurve(params Keyframe[] keys)
		{
			m_keys = (Keyframe[])keys.Clone();
			Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
		}
		public AnimationCurve() : this(new Keyframe[0]) { }
		public int length => m_keys.Length;
		public Keyframe this[int index] => m_keys[index];
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
				if (time <= m_keys[i].time)
				{
					Keyframe a = m_keys[i - 1], b = m_keys[i];
					return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
				}
			return m_keys[m_keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
	}
}
