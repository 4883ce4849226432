using UnityEngine;
/// <summary>
/// Serializable container for storing animation + data that effects its behavior in the fitness 3D view
/// </summary>
[System.Serializable]
public class FitnessBallActionSettings
{
    public Animation animation = null;
    public AnimationCurve movementCurve = null;
    public float minDistance = 0f;
    /// <summary>
    /// float.MaxValue means no upper distance limit unless one is set.
    /// </summary>
    public float maxDistance = float.MaxValue;
    public bool isTurnToSource = true;
    public string name;
    public bool isControl = false;
	public float ballContactAnimationTime = 0.4f;
    public float ballSpeedScaleFactor = 1.0f ;
    public float ballSpeedScaleFactorMax = 1.2f ;
    public string GetAnimationName()
    {
        // Throws if the Animation or its clip is unassigned.
        return animation.clip.name;
    }
}
