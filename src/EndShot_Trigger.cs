/*
 * Ends the current chance when a collider tagged "ball" enters this trigger.
 */
using UnityEngine;

public class EndShot_Trigger : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ball"))
        {
			// The coroutine runs on this component, so it stops if this object is disabled or
			// destroyed.
			StartCoroutine(MatchChanceManager.Instance.ChanceFinished(0, false));
        }
    }
}
