using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Main menu 3D player view.
/// </summary>
[SelectionBase] // Sets your Object as Default Selection
public class MainMenu3DPlayerView : MonoBehaviour
{
    #region Embedded Types
	/// <summary>
	/// Possible 3D Player Animations.
	/// </summary>
	public enum PlayerAction
	{
		Turn,
		ThrowBall,
		CatchBall,
		Run,
		PassBall,
		LobbingPassBall,
		TrapBall,
		Wave
	}

	/// <summary>
	/// Actions.
	/// </summary>
	public enum Action
	{
		Pass,
		Wave,
		Throw,
		Catch
	}
    #endregion

    #region Private Fields
    /// <summary>
    /// The idle ani.
    /// </summary>
    private const string m_idleAnimID = "idle_06";

    /// <summary>
    /// The injured ani.
    /// </summary>
    private const string m_injuredAnimID = "injured_idle";
    #endregion

    #region Serialized Fields
    /// <summary>
    /// The plinth.
    /// </summary>
    [SerializeField]
	private Plinth m_plinth;

	/// <summary>
	/// The body renderer LOD1.
	/// </summary>
	[SerializeField]
	private SkinnedMeshRenderer m_bodyRendererLOD1;

	/// <summary>
	/// The fitness state animation.
	/// </summary>
	[SerializeField]
	private Animation m_fitnessStateAnimation;

	/// <summary>
	/// The goalie_gloves.
	/// </summary>
	[SerializeField]
	private GameObject m_goalie_gloves;

	/// <summary>
	/// The bip transform.
	/// </summary>
	[SerializeField]
	private Transform m_bipTransform;

    /// <summary>
    /// The hand transform.
    /// </summary>
    [SerializeField]
    private Transform m_handTransform;
    #endregion

    #region Private Fields
    /// <summary>
    /// The plinth rotation.
    /// </summary>
    private Quaternion m_plinthRotation;

	/// <summary>
	/// The is in action.
	/// </summary>
	private bool m_isInAction = false;

	/// <summary>
	/// The is running.
	/// </summary>
	private bool m_isRunning = false;

	/// <summary>
	/// The cached transform.
	/// </summary>
	private Transform m_cachedTransform;

	/// <summary>
	/// The ball transform.
	/// </summary>
	private Transform m_ballTransform;

	/// <summary>
	/// The plinth transform.
	/// </summary>
	private Transform m_plinthTransform;

	/// <summary>
	/// The cached animations.
	/// </summary>
	private Dictionary<PlayerAction, string> m_actionAnims = new Dictionary<PlayerAction, string>
	{
		{ PlayerAction.Turn, "jog_08" },
		{ PlayerAction.Run, "jog_08" },
		{ PlayerAction.ThrowBall, "overHand_throw_01" },
		{ PlayerAction.CatchBall, "catch_stomach_01" },
		{ PlayerAction.PassBall, "pass_short_01-RF_WZ" },
		{ PlayerAction.LobbingPassBall, "lobpass_01" },
		{ PlayerAction.TrapBall, "run_01_08" },
		{ PlayerAction.Wave, "wave" }
	};

	/// <summary>
	/// The fitness state animations.
	/// </summary>
	private Dictionary<Player.FitnessState, string> fitnessStateAnims = new Dictionary<Player.FitnessState, string>
	{
		{ Player.FitnessState.ExtremelyTired, "tiredZZZ_idle" },
		{ Player.FitnessState.Tired, m_idleAnimID },
		{ Player.FitnessState.OK, "stretches" },
		{ Player.FitnessState.Fit, "squats" },
		{ Player.FitnessState.InForm, "warmup_jump" }
	};

    /// <summary>
    /// The current state of the fitness.
    /// </summary>
    private Player.FitnessState m_currentFitnessState;
    #endregion

    #region Properties
    /// <summary>
    /// Gets the cached transform.
    /// </summary>
    /// <value>The cached transform.</value>
    public Transform CachedTransform
	{
		get
		{
			return m_cachedTransform;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this instance is running.
	/// </summary>
	/// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
	public bool IsRunning
	{
		set
		{
			m_isRunning = value;
		}

		get
		{
			return m_isRunning;
		}
	}

	/// <summary>
	/// Gets the player plinth.
	/// </summary>
	/// <value>The player plinth.</value>
	public Plinth PlayerPlinth
	{
		get
		{
			return m_plinth;
		}
	}

	/// <summary>
	/// Gets the plinth transform.
	/// </summary>
	/// <value>The plinth transform.</value>
	public Transform PlinthTransform
	{
		get
		{
			return m_plinthTransform;
		}
	}

	/// <summary>
	/// Gets the body renderer LOD1.
	/// </summary>
	/// <value>The body renderer LOD1.</value>
	public SkinnedMeshRenderer BodyRendererLOD1
	{
		get
		{
			return m_bodyRendererLOD1;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether the injured animation should be played.
	/// </summary>
	public bool ShouldPlayedInjuredAnim { get; set; }
    #endregion

    #region Monobehaviour Callbacks
    /// <summary>
    /// Unity callback on script awake.
    /// </summary>
    private void Awake()
	{
		m_cachedTransform = transform;
		// m_plinth must be assigned in the inspector; every plinth method uses this cached
		// transform.
		m_plinthTransform = m_plinth.transform;
	}

	/// <summary>
	/// Unity callback after Awake.
	/// </summary>
	private void Start()
	{
		// Runs after every Awake, so both transforms are cached before the plinth is detached.
		UnparentPlinth();
	}
    #endregion

    #region Public Functions
    /// <summary>
	/// Make sure the plinth is always above player's position.
	/// </summary>
	public void RepositionPlinth()
	{
		// The plinth is unparented after Start, so it only follows the player when moved here.
		m_plinthTransform.position = m_cachedTransform.position;
	}

	/// <summary>
	/// Parents the plinth.
	/// </summary>
	public void ParentPlinth()
	{
		if (m_plinthTransform.parent != m_cachedTransform)
		{
			m_plinthTransform.parent = m_cachedTransform;
		}
	}

	/// <summary>
	/// Unparents the plinth.
	/// </summary>
	public void UnparentPlinth()
	{
		if (m_plinthTransform.parent == m_cachedTransform)
		{
			 // The plinth moves up to the player's grandparent, so it stops following the player's
			 // moves and turns. The player must have a parent here.
			 m_plinthTransform.parent = m_cachedTransform.parent.parent;
		}
	}

	/// <summary>
	/// Refreshs the view.
	/// </summary>
	public void RefreshView(Player.FitnessState fitness)
	{
		m_plinth.SetFitness(fitness);
		// Finished actions and runs return to this state through SetFitnessStateAnimation.
		m_currentFitnessState = fitness;
	}

	/// <summary>
	/// Sets the color of the mesh.
	/// </summary>
	private void SetMeshColor(MeshFilter meshFilter, Color32 c)
	{
		// Reading MeshFilter.mesh gives this object its own mesh copy, so the shared asset keeps
		// its colours.
		Mesh mesh = meshFilter.mesh;

		Vector3[] vertices 	= mesh.vertices;
		// One colour per vertex; the vertex array is read only for its length.
		Color32[] colors32 	= new Color32[vertices.Length];

		/// Loop through each of these colors and apply the chosen color
		/// This set of colors are based on the vertices array.
		for (int i = 0, cnt = colors32.Length; i < cnt; i++)
		{
			colors32[i] = c;
		}

		mesh.colors32 = colors32;
	}

	/// <summary>
	/// Sets to idle animation.
	/// </summary>
	public void SetToIdleAnimation()
	{
		m_fitnessStateAnimation.Stop();
		// Stops any pending action or idle coroutine, so it cannot cross-fade over this clip
		// later.
		StopAllCoroutines();
		m_fitnessStateAnimation.Play(m_idleAnimID);
	}

	/// <summary>
	/// Sets to injured animation.
	/// </summary>
	public void SetToInjuredAnimation()
	{
		// Skips when the injured clip does not exist.
		if (m_fitnessStateAnimation.GetClip(m_injuredAnimID) == null)
		{
			return;
		}

		m_fitnessStateAnimation.Stop();
		StopAllCoroutines();
		m_fitnessStateAnimation.Play(m_injuredAnimID);
	}
	#endregion

	#region Private Functions
	/// <summary>
	/// Sets the fitness state animation.
	/// </summary>
	/// <param name="state">State.</param>
	public void SetFitnessStateAnimation(Player.FitnessState state)
	{
		// Requests are ignored during an action; the action coroutines clear m_isInAction before
		// calling this.
		if (m_isInAction)
		{
			return;
		}

		// Only one animation coroutine runs on this component at a time.
		StopAllCoroutines();
		StartCoroutine(PlayIdleAnimation(state));
	}

	/// <summary>
	/// Plays the idle animation.
	/// </summary>
	/// <returns>The idle animation.</returns>
	/// <param name="state">State.</param>
	private IEnumerator PlayIdleAnimation(Player.FitnessState state)
	{
		// The idle clip starts at a random point of its length, not always at its first frame.
		SetAnimationRandomStartingTime(m_idleAnimID);

		// play  idle animation
		FadeToAnimation(m_idleAnimID, 0.1f);
		yield return new WaitForSeconds(
			UnityEngine.Random.Range(5.0f, 100.0f)
		);

		// Then the state's own clip, which hands back to idle when it ends.
		StartCoroutine(PlayFitnessAnimation(state));
	}

	/// <summary>
	/// Gets the position of the hand where it will catch the ball.
	/// </summary>
	/// <returns>The hand position.</returns>
	public Vector3 GetHandPosition(Vector3 direction)
	{
		direction.Normalize();

		Quaternion originalRotation = m_cachedTransform.rotation;
		// The catch clip must exist on the Animation component, or the lookup gives null and the
		// next line throws.
		AnimationState state = m_fitnessStateAnimation[m_actionAnims[PlayerAction.CatchBall]];
		state.enabled = true;
		// Poses the skeleton halfway through the catch clip. For a 1.2 s clip that is 0.6 s in.
		state.normalizedTime = 0.5f;
		m_fitnessStateAnimation.Sample();
		Vector3 handPos = m_handTransform.position;
		state.enabled = false;
		// Sampling can change the root rotation, so it is put back after the hand position is
		// read.
		m_cachedTransform.rotation = originalRotation;

		return handPos;
	}

	/// <summary>
	/// Turns the and trap.
	/// </summary>
	/// <returns>The and trap.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="turningDuration">Turning duration.</param>
	/// <param name="trappingDuration">Trapping duration.</param>
	/// <param name="durationAfterBallTrapped">Duration after ball trapped.</param>
	private IEnumerator TurnAndTrap(Vector3 pos, float turningDuration, float trappingDuration, float durationAfterBallTrapped)
	{
		Quaternion startingRotation = m_cachedTransform.rotation;
		// pos must differ from the player position, or the look direction is a zero vector.
		Quaternion endRotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);

		float dotProduct = Vector3.Dot(m_cachedTransform.forward, (pos - m_cachedTransform.position).normalized);

		// A dot below 0.6 means the target is more than about 53 degrees off the current facing.
		// Only then does the turn clip play.
		if (dotProduct < 0.6f)
		{
			FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
		}

		// Time.fixedTime moves in fixed steps, so delta grows in steps of the fixed timestep.
		float startingTime = Time.fixedTime;
		while (true)
		{
			float delta = Time.fixedTime - startingTime;
			if (delta > turningDuration)
			{
				m_cachedTransform.rotation = endRotation;
				FadeToAnimation(m_actionAnims[PlayerAction.TrapBall], 0.1f);
				break;
			}
			else
			{
				// Fraction of the turn done. With a 0.5 s turn, 0.25 s gives the halfway rotation.
				m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
				yield return null;
			}
		}

		startingTime = Time.fixedTime;
		while (true)
		{
			yield return null;
			// Example: trapping 1 s and 0.5 s after. Idle starts at 1 s and the turn back starts
			// at 1.5 s.
			if (Time.fixedTime - startingTime >= trappingDuration + durationAfterBallTrapped)
			{
				startingRotation = m_cachedTransform.rotation;
				// World -Z is the resting facing after every action, run and disable.
				endRotation = Quaternion.LookRotation(-Vector3.forward);
				startingTime = Time.fixedTime;
				while (true)
				{
					yield return null;
					float delta = Time.fixedTime - startingTime;
					if (delta > turningDuration)
					{
						m_cachedTransform.rotation = endRotation;
						// Cleared first, because SetFitnessStateAnimation ignores calls while the
						// flag is set.
						m_isInAction = false;
						SetFitnessStateAnimation(m_currentFitnessState);
						break;
					}
					else
					{
						m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
					}
				}
			}
			else if (Time.fixedTime - startingTime >= trappingDuration)
			{
				FadeToAnimation(m_idleAnimID, 0.1f);
			}
		}
	}

	/// <summary>
	/// Processes the run to position.
	/// </summary>
	/// <returns>The run to position.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="duration">Duration.</param>
	private IEnumerator ProcessRunToPosition(Vector3 pos, float duration)
	{
		// While set, TrapBall and StartAction return without doing anything.
		m_isRunning = true;
		m_cachedTransform.rotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);
		float startingTime = Time.fixedTime;

		FadeToAnimation(m_actionAnims[PlayerAction.Run], 0.1f);

		Vector3 startingPosition = m_cachedTransform.position;
		Vector3 dir = pos - startingPosition;
		while (true)
		{
			float delta = Time.fixedTime - startingTime;
			if (delta > duration)
			{
				// Snaps to the exact target, because the last fixed step rarely lands on duration.
				m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
				m_cachedTransform.position = pos;
				m_isRunning = false;
				SetFitnessStateAnimation(m_currentFitnessState);
				break;
			}

			// Linear move. With a 2 s duration, 0.5 s covers a quarter of dir.
			m_cachedTransform.position = startingPosition + dir * delta / duration;
			yield return null;
		}
	}

	/// <summary>
	/// Turns the and action.
	/// </summary>
	/// <returns>The and action.</returns>
	/// <param name="action">Action.</param>
	/// <param name="pos">Position.</param>
	/// <param name="turningDuration">Turning duration.</param>
	/// <param name="actionDuration">Action duration.</param>
	private IEnumerator TurnAndAction(Action action, Vector3 pos, float turningDuration, float actionDuration, float startTimeOfPassingAnimation = 0, bool lobbing = false, Transform ballTransform = null)
	{
		if (action == Action.Catch || action == Action.Throw)
        {
            // For Catch and Throw the ball transform must be non-null, because it is moved to the
            // hand every frame below.
            m_ballTransform = ballTransform;
        }

		Quaternion startingRotation = m_cachedTransform.rotation;

		float dotProduct = Vector3.Dot(m_cachedTransform.forward, (pos - m_cachedTransform.position).normalized);
		// No turn clip for an instant turn, even when the angle is large.
		if (dotProduct < 0.6f && turningDuration > 0)
		{
			FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
		}

		Quaternion endRotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);
		float startingTime = Time.fixedTime;
		while (true)
		{
			float delta = Time.fixedTime - startingTime;
			if (delta >= turningDuration)
			{
				m_cachedTransform.rotation = endRotation;
				// With actionDuration 0 no action clip starts.
				if (actionDuration > 0)
				{
					string animStr = string.Empty;
					switch (action)
					{
						case Action.Catch:
							animStr = m_actionAnims[PlayerAction.CatchBall];
							break;
						case Action.Wave:
							animStr = m_actionAnims[PlayerAction.Wave];
							break;
						case Action.Pass:
							animStr = m_actionAnims[lobbing ? PlayerAction.LobbingPassBall : PlayerAction.PassBall];
							break;
						case Action.Throw:
							animStr = m_actionAnims[PlayerAction.ThrowBall];
							break;
					}

					if (m_fitnessStateAnimation[animStr] != null)
					{
						// The offset is in seconds into the clip, not normalized time.
						m_fitnessStateAnimation[animStr].time = startTimeOfPassingAnimation;
						FadeToAnimation(animStr, 0.1f);
					}

				}

				break;
			}
			else
			{
				m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
				yield return null;
			}
		}

		startingTime = Time.fixedTime;

		// The turn back always takes 0.5 s, whatever turningDuration is.
		const float finishingTurningDuration = 0.5f;

		while (true)
		{
			if (action == Action.Catch || action == Action.Throw)
			{
				// The ball follows the hand only until actionDuration ends, not during the turn
				// back.
				m_ballTransform.position = m_handTransform.position;
			}

			if (action == Action.Wave)
			{
				// Wave ends in place, with no turn back and no return to the fitness animation.
				float delta = Time.fixedTime - startingTime;
				if (delta >= actionDuration)
				{
					m_isInAction = false;
					break;
				}

				yield return null;
			}
			else
			{
				yield return null;
				if (Time.fixedTime - startingTime > actionDuration)
				{
					dotProduct = Vector3.Dot(m_cachedTransform.forward, new Vector3(0, 0, -1));
					if (dotProduct < 0.6f)
					{
						FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
					}

					startingRotation = m_cachedTransform.rotation;
					endRotation = Quaternion.LookRotation(-Vector3.forward);
					startingTime = Time.fixedTime;
					while (true)
					{
						yield return null;
						float delta = Time.fixedTime - startingTime;
						if (delta > finishingTurningDuration)
						{
							m_cachedTransform.rotation = endRotation;
							m_isInAction = false;
							SetFitnessStateAnimation(m_currentFitnessState);
							break;
						}
						else
						{
							m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / finishingTurningDuration);
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs to position.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="duration">Duration.</param>
	public void RunToPosition(Vector3 pos, float duration)
	{
		if (m_isInAction)
		{
			// Interrupting an action: coroutines stop, facing resets and the flag clears, so later
			// fitness requests are accepted.
			StopAllCoroutines();
			m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
			m_isInAction = false;
		}
		StartCoroutine(ProcessRunToPosition(pos, duration));
	}

	/// <summary>
	/// Sets the animation.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="fadeLength">The fade length.</param>
	private void FadeToAnimation(string name, float fadeLength)
	{
		if (!m_fitnessStateAnimation.isPlaying)
		{
			// With nothing playing, the default clip restarts at 80 % so the cross-fade has a pose
			// to blend from. The component needs a default clip.
			m_fitnessStateAnimation.Play(m_fitnessStateAnimation.clip.name);
			m_fitnessStateAnimation[m_fitnessStateAnimation.clip.name].normalizedTime = 0.8f;
		}
		m_fitnessStateAnimation.CrossFade(name, fadeLength);
	}

	/// <summary>
	/// Traps the ball.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="turningDuration">Turning duration.</param>
	public void TrapBall(Vector3 pos, float turningDuration, float trappingDuration, float durationAfterBallTrapped)
	{
		if (m_isRunning)
		{
			// Runs take priority; a trap request during a run is dropped.
			return;
		}

		StopAllCoroutines();

		StartCoroutine(TurnAndTrap(pos, turningDuration, trappingDuration, durationAfterBallTrapped));
		// Set after StartCoroutine, which runs the coroutine up to its first yield before
		// returning.
		m_isInAction = true;
	}

	/// <summary>
	/// Starts the action.
	/// </summary>
	public void StartAction(Action action, Vector3 pos, float turningDuration, float actionDuration, float startTimeOfPassingAnimation = 0, bool lobbing = false, Transform ballTransform = null)
	{
		if (m_isRunning)
		{
			// Actions requested during a run are dropped.
			return;
		}

		StopAllCoroutines();

		StartCoroutine(TurnAndAction(action, pos, turningDuration, actionDuration, startTimeOfPassingAnimation, lobbing, ballTransform));
		m_isInAction = true;
	}

	/// <summary>
	/// Unity callback every time after Update.
	/// </summary>
	private void LateUpdate()
	{
		// LateUpdate runs after animation is applied. Zeroing x and z keeps the animated root from
		// drifting sideways, while y keeps the vertical motion.
		Vector3 p = m_bipTransform.localPosition;
		p.z = p.x = 0.0f;
		m_bipTransform.localPosition = p;
	}

	/// <summary>
	/// Plays the fitness animation.
	/// </summary>
	/// <returns>The fitness animation.</returns>
	/// <param name="state">State.</param>
	private IEnumerator PlayFitnessAnimation(Player.FitnessState state)
	{
		FadeToAnimation(fitnessStateAnims[state], 1.0f);
		// Waits one full length of the fitness clip, then hands over to idle. Every FitnessState
		// has an entry in fitnessStateAnims.
		yield return new WaitForSeconds(GetAnimationLength(fitnessStateAnims[state]));

		StartCoroutine(PlayIdleAnimation(state));
	}

	/// <summary>
	/// Gets the length of the animation.
	/// </summary>
	/// <returns>The animation length.</returns>
	/// <param name="animID">Animation identifier.</param>
	private float GetAnimationLength(string animID)
	{
		return m_fitnessStateAnimation.GetComponent<Animation>()[animID].length;
	}

	/// <summary>
	/// Unity callback when set to invisible.
	/// </summary>
	private void OnDisable()
	{
		// The player comes back facing world -Z after being re-enabled.
		m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
	}

	/// <summary>
	/// Sets the animation random starting time.
	/// </summary>
	/// <param name="animID">Animation identifier.</param>
	private void SetAnimationRandomStartingTime(string animID)
	{
		// Offset in seconds, from 0 up to the clip length.
		m_fitnessStateAnimation.GetComponent<Animation>()[animID].time = UnityEngine.Random.Range(0.0f, m_fitnessStateAnimation.GetComponent<Animation>()[animID].length);
	}
    #endregion

    /// <summary>
	/// Toggles the gloves.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void ToggleGloves(bool isEnabled)
	{
		m_goalie_gloves.SetActive(isEnabled);
	}
}
