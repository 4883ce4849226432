/*
 * Shows short match-event messages such as "GOAL" on a single label, placed over a world position
 * seen by a given camera. HandleMatchEventOccured stops any running message and starts PopUpUI1.
 * That coroutine moves the label to the mapped screen point, stretches it along the animation
 * curve until the curve's last key, then resets the scale and hides the label.
 */
using UnityEngine;
using System.Collections;

public class MatchEventView : MonoBehaviour
{
    private const float DURATION = 0.7f;
    private const float DELTA = 0.01f;
	private const float SHAKE_RANGE = 10;
	private const float SHAKE_DURATION = 0.5f;

	[SerializeField] UILabel m_eventUI;
	[SerializeField] Camera m_camera;
	[SerializeField] AnimationCurve m_animationCurve;

	private IEnumerator PopUpUI(GameObject ui, Vector3 position)
	{
		if (ui == null)
		{
			yield break;
		}

		float currentTime = Time.fixedTime;
		float endTime = currentTime + DURATION;
		float currentShakeDuration = 0;
		NGUITools.SetActiveSelf(ui, true);

		Vector3 screenPos = m_camera.WorldToScreenPoint(position);
		screenPos.x = ((screenPos.x / Screen.width) - 0.5f) * 1024;
		screenPos.y = ((screenPos.y / Screen.height) - 0.5f) * 768;
		screenPos.z = 0;

		while (currentTime < endTime)
		{

			if (currentShakeDuration < SHAKE_DURATION)
			{
				ui.transform.localPosition = new Vector3(screenPos.x + UnityEngine.Random.Range(-SHAKE_RANGE, SHAKE_RANGE), screenPos.y + UnityEngine.Random.Range(-SHAKE_RANGE, SHAKE_RANGE), 0);
				currentShakeDuration += Time.deltaTime;
			}
			else
			{
				ui.transform.localPosition = screenPos;
			}
			currentTime += Time.deltaTime;
			yield return null;
		}

		NGUITools.SetActiveSelf(ui, false);

		yield break;
	}

	private IEnumerator PopUpUI1(string str, Vector3 position)
	{
		NGUITools.SetActiveSelf(m_eventUI.cachedGameObject, true);
		m_eventUI.text = str;
		// Width and height are read after the text is set, so they reflect the new message.
		int width = m_eventUI.width;
		int height = m_eventUI.height;
		float area = m_eventUI.width * m_eventUI.height;

		Vector3 screenPos = m_camera.WorldToScreenPoint(position);
		// Maps screen pixels onto a 1024 by 768 space centred on the origin; for example, x = 1536
		// on a 2048-pixel-wide screen gives (0.75 − 0.5) × 1024 = 256.
		screenPos.x = ((screenPos.x / Screen.width) - 0.5f) * 1024;
		screenPos.y = ((screenPos.y / Screen.height) - 0.5f) * 768;
		screenPos.z = 0;
		m_eventUI.cachedTransform.localPosition = screenPos;

		// The animation lasts until the time of the curve's last key, so the curve needs at least
		// one key.
		float endTime = m_animationCurve[m_animationCurve.length - 1].time;
		float currentTime = 0;

		while(currentTime < endTime)
		{
			// X scale is (curve + width) / width; for example, a curve value of 50 on a 200-wide
			// label gives 1.25. Y scale stays 1 while the label's width matches the width read at
			// the start.
			m_eventUI.cachedTransform.localScale = new Vector3((m_animationCurve.Evaluate(currentTime) + width)/width,
				(area / m_eventUI.width) / height, 1f);
			currentTime += Time.deltaTime;
			yield return null;
		}

		// Restores the unit scale before hiding, so the next message starts unstretched.
		m_eventUI.cachedTransform.localScale = new Vector3(1, 1, 1);
		NGUITools.SetActiveSelf(m_eventUI.cachedGameObject, false);
		yield break;
	}

	public void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, Vector3 position)
	{
		// A new message stops the one still showing on the same label.
		switch (matchEvent)
		{
			case MatchStateController.MatchEvent.GoalScored:
				StopAllCoroutines();
				StartCoroutine(PopUpUI1("GOAL", position));
				break;
			case MatchStateController.MatchEvent.PossessionGained:
				StopAllCoroutines();
				StartCoroutine(PopUpUI1("Possession Gained", position));
				break;
			case MatchStateController.MatchEvent.PossessionLost:
				StopAllCoroutines();
				StartCoroutine(PopUpUI1("Possession Lost", position));
				break;
			default:
				return;
		}
	}
}
