/*
 * Keeps a ping-pong timer whose direction flips every time a randomly chosen duration elapses.
 */
using UnityEngine;

public class FlagWaver : MonoBehaviour 
{
    public Vector3 m_from_euler_rotation_min;
    public Vector3 m_from_euler_rotation_max;
    public Vector3 m_to_euler_rotation_min;
    public Vector3 m_to_euler_rotation_max;
    public float m_duration_min = .5f;
    public float m_duration_max = 2f;
    private float m_timer = 0;
    private float m_duration = 1f;
    private int m_direction = 1;

	// Use this for initialization
	void Start () 
    {
	    // Picks the duration once, uniformly between the min and max values.
	    m_duration = Mathf.Lerp(m_duration_min, m_duration_max, Random.value);
	}
	
	// Update is called once per frame
	void Update () 
    {
        m_timer += Time.deltaTime;

        if (m_timer >= m_duration)
        {
            m_direction *= -1;
            // The modulo keeps the overshoot: with a duration of 1 and a timer of 1.3, the
            // direction flips and the timer restarts at 0.3.
            m_timer = m_timer % m_duration;
        }
	}
}
