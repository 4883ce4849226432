/*
 * Inspector-filled settings holder: one FitnessBallActionSettings per ball action (pass, short
 * pass, lob, throw, trap, header), plus player turn speed and ball movement scale. It has no
 * behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// Configuration for setting up a Footflic 3d view
/// </summary>
public class Fitness3DViewConfig : MonoBehaviour
{
    #region Confugurables
    /// <summary>
    /// Each action stays null until it is assigned in the Inspector.
    /// </summary>
    public FitnessBallActionSettings fitnessActionPassBall = null;
    public FitnessBallActionSettings fitnessActionPassShortBall = null;
    public FitnessBallActionSettings fitnessActionLobBall = null;
    public FitnessBallActionSettings fitnessActionThrowBall = null;
    public FitnessBallActionSettings fitnessActionTrapBall = null;
    public FitnessBallActionSettings fitnessActionHeaderBall = null;
	public float playerMaxTurnSpeed = 0.25f;
    public float ballMaxMoveScaleFactor = 0.7f;


    #endregion

}
