/*
 * Plays a 3D goal-frame hit sound at the first contact point when a ball-tagged object collides
 * with this frame, only between a match chance's start and finish events.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class GoalFrameCollider : MonoBehaviour
{
    /// <summary>
    /// Starts true, so hits play even without a MatchChanceManager.
    /// </summary>
    private bool _isPlayingFrameHits = true;
    // Use this for initialization
    void Start()
    {
        if (MatchChanceManager.Instance != null)
        {
            MatchChanceManager.Instance.MatchChanceStarted += () => { _isPlayingFrameHits = true; };
            MatchChanceManager.Instance.MatchChanceFinished += (bool goalScored, bool onTarget) => { _isPlayingFrameHits = false; };
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("ball") && _isPlayingFrameHits)
        {
            MasterAudio.PlaySound3DAtVector3AndForget("GoalFrameHit", other.contacts[0].point);
        }
    }
}
