using UnityEngine;

/// <summary>
/// The stand under a 3D player in the team screen; its colour shows the player's fitness.
/// </summary>
public class Plinth : MonoBehaviour
{
	[SerializeField] Renderer m_renderer;
	// One colour per Player.FitnessState, in its order.
	[SerializeField] Color[] m_fitnessColors =
	{
		Color.red, new Color(1.0f, 0.5f, 0.0f), Color.yellow, new Color(0.5f, 1.0f, 0.0f), Color.green
	};

	public void SetFitness(Player.FitnessState fitness)
	{
		m_renderer.material.color = m_fitnessColors[(int)fitness];
	}
}
