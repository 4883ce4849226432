using UnityEngine;
using System;

/// <summary>
/// The match ball. Once kicked it reports, each once per kick, when it leaves its parabola (its
/// first touch of anything, or when it starts to come down) and when the kick is over (the ball
/// has stopped, or has left play: fallen below the ground or gone m_play_radius from where it
/// was kicked).
/// </summary>
public class SoccerBall : MonoBehaviour
{
	public Transform m_transform_reference;
	[SerializeField] private Rigidbody m_rigidbody;
	[SerializeField] private float m_stopped_speed = 0.5f;
	[SerializeField] private float m_play_radius = 40f;
	[SerializeField] private float m_ground_height = -1f;

	public event Action BallKickFinished;
	public event Action BallKicked;
	public event Action BallOffParabola;

	private bool m_kicked;
	private bool m_off_parabola;
	private bool m_kick_finished;
	private Vector3 m_kick_position;

	public Rigidbody CachedRigidBody
	{
		get { return m_rigidbody; }
	}

	/// <summary>
	/// Set when the shooting window has closed, by a kick or by the window running out.
	/// </summary>
	public bool PlayerKickedBall { get; set; }

	private void Awake()
	{
		if (m_transform_reference == null)
		{
			m_transform_reference = transform;
		}
		if (m_rigidbody == null)
		{
			m_rigidbody = GetComponent<Rigidbody>();
		}
	}

	/// <summary>
	/// Ready for a new chance: not kicked, nothing reported.
	/// </summary>
	public void Reset()
	{
		m_kicked = false;
		m_off_parabola = false;
		m_kick_finished = false;
		PlayerKickedBall = false;
	}

	/// <summary>
	/// The player's kick: the ball flies off under gravity with this velocity.
	/// </summary>
	public void Kick(Vector3 velocity)
	{
		m_kicked = true;
		m_off_parabola = false;
		m_kick_finished = false;
		PlayerKickedBall = true;
		m_kick_position = m_transform_reference.position;
		m_rigidbody.useGravity = true;
		m_rigidbody.velocity = velocity;

		if (BallKicked != null)
		{
			BallKicked();
		}
	}

	/// <summary>
	/// Something (the goalkeeper) sends the ball off with a new velocity: a touch.
	/// </summary>
	public void Deflect(Vector3 velocity, bool held)
	{
		m_rigidbody.velocity = velocity;
		if (held)
		{
			m_rigidbody.useGravity = false;
		}
		LeaveParabola();
	}

	private void Update()
	{
		if (!m_kicked || m_kick_finished)
		{
			return;
		}

		Vector3 velocity = m_rigidbody.velocity;
		if (velocity.y < 0)
		{
			LeaveParabola();
		}

		Vector3 position = m_transform_reference.position;
		if (velocity.magnitude < m_stopped_speed || position.y < m_ground_height
			|| Vector3.Distance(position, m_kick_position) > m_play_radius)
		{
			m_kick_finished = true;
			if (BallKickFinished != null)
			{
				BallKickFinished();
			}
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (m_kicked)
		{
			LeaveParabola();
		}
	}

	private void LeaveParabola()
	{
		if (!m_off_parabola)
		{
			m_off_parabola = true;
			if (BallOffParabola != null)
			{
				BallOffParabola();
			}
		}
	}
}
