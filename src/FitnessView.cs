using UnityEngine;

/// <summary>
/// A fitness bar: with fitness f (a Player.FitnessState as int) the first f + 1 segments are lit in
/// that state's colour, the rest show the off colour.
/// </summary>
public class FitnessView : MonoBehaviour
{
	[SerializeField] UISprite[] m_segments;
	// One colour per Player.FitnessState, in its order.
	[SerializeField] Color[] m_fitnessColors =
	{
		Color.red, new Color(1.0f, 0.5f, 0.0f), Color.yellow, new Color(0.5f, 1.0f, 0.0f), Color.green
	};
	[SerializeField] Color m_offColor = Color.gray;

	public void SetFitness(int fitness)
	{
		for (int i = 0; i < m_segments.Length; i++)
		{
			m_segments[i].color = (i <= fitness) ? m_fitnessColors[fitness] : m_offColor;
		}
	}
}
