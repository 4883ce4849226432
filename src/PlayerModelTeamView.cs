/*
 * Spawns a 3D model for each match-day player of one team, active or passive as chosen by
 * m_teamID, lays them out in the current formation and animates a ball being passed between them.
 * Models sit in m_3DPlayerViews in match-day order, so index 0 is the goalkeeper and the other
 * indices map onto formation lines. Passing runs as a chain of PassBall coroutines:
 * StartPassingBall fills the passer, receiver and next-receiver slots, and each PassBall, when the
 * ball lands, promotes the receiver to passer, draws a new next-receiver and starts the following
 * PassBall. Repositioning with resetBall, swapping and disabling stop these coroutines and hide
 * the ball; several restart passing through a delayed Invoke.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

/// <summary> 
/// Front-end view that keeps track of all the loaded 3d player objects. 
/// Provies generic functionality that can be applied to all teams.
/// Teams are uniquely identified by a TeamID
/// </summary>
public class PlayerModelTeamView : MonoBehaviour 
{
	/// <summary>
	/// Run speed for swaps in world units per second; players 0.8 apart take 0.8 / 0.4 = 2 seconds.
	/// </summary>
	private const float PLAYER_SPEED_FOR_SWAPPING = 0.4f;

	public delegate void PlayerModelTeamViewChangedHandler();
	
	// Player grid transforms for each position
	[SerializeField] Transform m_goalKeeperTrans;
	[SerializeField] GridPositioner m_defendersGrid;
	[SerializeField] GridPositioner m_midfieldersGrid;
	[SerializeField] GridPositioner m_forwardsGrid;
	/// <summary>
	/// Picks TeamManager.ActiveTeam or PassiveTeam everywhere in this class, and decides whether
	/// RefreshKits treats the kits as the active team's.
	/// </summary>
	[SerializeField] TeamManager.TeamID m_teamID = TeamManager.TeamID.Active;

	[SerializeField] KitAssigner m_kitAssigner;

	[SerializeField] GameObject m_ball;
	/// <summary>
	/// Cached in Start; PassBall moves and spins it every frame of a pass.
	/// </summary>
	Transform m_ballTransform;
	/// <summary>
	/// Height curve for the pass in flight, reassigned by PassBall to one of the lob curves, or
	/// null for a flat pass.
	/// </summary>
	[SerializeField] AnimationCurve m_ballMovementY;
	[SerializeField] AnimationCurve m_ballLobbingCurve;
	[SerializeField] AnimationCurve m_ballBouncingCurve;
	[SerializeField] AnimationCurve m_ballLobbingBouncingCurve;
	[SerializeField] TutorialMainMenuViewManager m_tutorialManager;

	/// <summary>
	/// Body renderers handed to the kit assigner; rebuilt only when SpawnPlayerModels finds enough
	/// players.
	/// </summary>
	List<SkinnedMeshRenderer> skinnedMeshRenderers;

	/// <summary>
	/// Pass chain state: the passer, the receiver of the ball in flight and the player after that,
	/// as indices into m_3DPlayerViews plus the matching views.
	/// </summary>
	int m_currentPlayerIndex;
	int m_nextPlayerIndex;
	int m_nextNextPlayerIndex;
	MainMenu3DPlayerView m_currentPlayer;
	MainMenu3DPlayerView m_nextPlayer;
	MainMenu3DPlayerView m_nextNextPlayer;

	List<MainMenu3DPlayerView> m_3DPlayerViews = new List<MainMenu3DPlayerView>();
	/// <summary>
	/// Scratch set of TeamIndex values of uninjured players, rebuilt on every
	/// GetTheNextRandomPlayer call.
	/// </summary>
	HashSet<int> allowedPlayerIndices = new HashSet<int>();

	/// <summary>
	/// True once at least 11 models exist; GetPlayerModel is stricter and needs exactly 11.
	/// </summary>
	public bool HaveModelsBeenLoaded { get { return m_3DPlayerViews.Count >= 11; } }

	void OnEnable() 
	{
		// Waits a random 1 to 3 seconds before the first pass.
		Invoke ("StartPassingBall", Random.Range (1f, 3f));
	}

	void OnDisable()
	{
		// Stop all passing ball actions
		StopAllCoroutines ();
		// StopAllCoroutines above ends any running pass chain; the ball is hidden only when one is
		// assigned.
		if (m_ball != null) 
		{
			m_ball.SetActive (false);	
		}
	}

	void Start ()
	{
		// The 1 to 3 second delay from OnEnable leaves time for Start to spawn the models before
		// StartPassingBall looks at them.
		m_ballTransform = m_ball.transform;
		SpawnPlayerModels ();
	}

	public void SpawnPlayerModels()
	{
		// With too few players nothing is spawned and m_3DPlayerViews stays empty, so
		// StartPassingBall later does nothing.
		Team team = (m_teamID == TeamManager.TeamID.Active)?TeamManager.ActiveTeam:TeamManager.PassiveTeam;
		if( team.DoesTeamHaveEnoughPlayers)
		{
			skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
			for(int index = 0; index < team.MatchDayPlayers.Count; ++index)
			{
				Player player = team.MatchDayPlayers[index];
				MainMenu3DPlayerView playerModel = SpawnPlayerModel(player);

				// The first match-day player is the goalkeeper, so only that model gets gloves.
				if(index == 0)
				{
					playerModel.ToggleGloves(true);
				}
			}
			// Runs only after every model is added, because positioning indexes m_3DPlayerViews by
			// match-day order.
			PositionPlayers ();
			for(int index = 0; index < m_3DPlayerViews.Count;++index){
				skinnedMeshRenderers.Add(m_3DPlayerViews[index].BodyRendererLOD1);
			}
			// No forced rebake here; outside callers can pass true, which only takes effect for
			// the active team.
			RefreshKits(false);
		}
	}

	/// <summary>
	/// Positions the current team's players in the same formation used in match
	/// </summary>
	public void PositionPlayers(bool repositionGrids=false, bool resetBall=false)
	{
		if (resetBall) 
		{
			// With resetBall, passes stop now and restart 1 to 3 seconds after the layout; without
			// it running coroutines continue while the ball is hidden.
			StopAllCoroutines();
		}
		m_ball.SetActive (false);

		Team team = (m_teamID == TeamManager.TeamID.Active)?TeamManager.ActiveTeam:TeamManager.PassiveTeam;
		// Grids are emptied first so each outfield player is added to exactly one grid for the
		// current formation.
		ClearGrids ();

		// Relies on one model per match-day player at the same index, as SpawnPlayerModels creates
		// them.
		for(int index = 0; index < team.MatchDayPlayers.Count; ++index)
		{
			if( team.MatchDayPlayers[index].IsInjured)
			{
				m_3DPlayerViews[index].SetToInjuredAnimation();
			}else{
				m_3DPlayerViews[index].SetToIdleAnimation();
			}

			// The formation array is walked as player counts per line in slots 0 to 2.
			int[] quantifierFormation = ( m_teamID == TeamManager.TeamID.Active )? TeamManager.ActiveTeam.GetCurrentFormationAsArray() : TeamManager.PassiveTeam.GetCurrentFormationAsArray();

			if( index == 0 )
			{
				PositionPlayer(m_3DPlayerViews[index].CachedTransform, Player.PlayerPosition.Goalkeeper);
			}
			else
			{
				int tempIndex = index;
				// An outfield index falls into the first slot whose running count reaches it: with
				// {4,4,2}, indices 1 to 4 use slot 0, 5 to 8 slot 1 and 9 to 10 slot 2; slot i
				// becomes PlayerPosition value 2 - i, and an index past the total matches no slot.
				for( int i  = 0 ; i < 3; ++i )
				{
					if( quantifierFormation[i] > tempIndex - 1 )
					{
						PositionPlayer(m_3DPlayerViews[index].CachedTransform, (Player.PlayerPosition)(2-i));
						break;
					}
					else
					{
						tempIndex -= quantifierFormation[i];
					}
				}
			}
		}

		if( repositionGrids )
		{
			RepositionGrids();
		}

		RepositionPlinths ();

		if (resetBall) 
		{
			Invoke ("StartPassingBall", Random.Range (1f, 3f));
		}
	}

	void ClearGrid( GridPositioner grid )
	{
		foreach( Transform trans in grid.GetChildList() )
		{
			// Reparented to this object before removal, so the model stays in the scene but leaves
			// the grid.
			trans.parent = this.transform;
			grid.RemoveChild(trans);
		}
	}

	/// <summary>
	/// The goalkeeper anchor is not a grid; PositionPlayer reparents the keeper onto it directly.
	/// </summary>
	void ClearGrids() {
		ClearGrid (m_defendersGrid);
		ClearGrid (m_midfieldersGrid);
		ClearGrid (m_forwardsGrid);
	}

	void RepositionPlinths () {
		Team team = (m_teamID == TeamManager.TeamID.Active)?TeamManager.ActiveTeam:TeamManager.PassiveTeam;
		for( int i = 0; i < team.MatchDayPlayers.Count; ++i ) {
			m_3DPlayerViews[i].RepositionPlinth();
		}
	}

	public MainMenu3DPlayerView GetPlayerModel(int teamIndex)
	{
		// Logs and returns null unless exactly 11 models exist and the index is within range.
		if (m_3DPlayerViews.Count != 11 || teamIndex < 0 || teamIndex >= m_3DPlayerViews.Count) 
		{
			Debug.LogError("Getting Player Model " + teamIndex + " would result in out of bounds, returning null instead");
			return null;
		}
		return m_3DPlayerViews[teamIndex];
	}

	public void PositionPlayer(Transform playerTrans, Player.PlayerPosition pos)
	{
		// Every placed model gets the same fixed scale and is turned 180 degrees about Y, whatever
		// its position.
		playerTrans.localScale = new Vector3( 0.1532f, 0.1532f, 0.1532f);
		playerTrans.rotation = Quaternion.Euler( new Vector3( 0, 180, 0 ) );

		switch( pos )
		{
		case Player.PlayerPosition.Goalkeeper:
		{
			playerTrans.position = m_goalKeeperTrans.position;
			// Snapped to the anchor's position before parenting, so the keeper ends at the
			// anchor's origin.
			playerTrans.parent = m_goalKeeperTrans;
			break;
		}
		case Player.PlayerPosition.Defence:
		{
			m_defendersGrid.AddChild(playerTrans);
			break;
		}
		case Player.PlayerPosition.Midfield:
		{
			m_midfieldersGrid.AddChild(playerTrans);
			break;
		}
		case Player.PlayerPosition.Attack:
		{
			m_forwardsGrid.AddChild(playerTrans);
			break;
		}
		}
		
		if( pos != Player.PlayerPosition.Goalkeeper )
		{
			// After the grid adds an outfield player, its local Z is zeroed to keep it in the
			// grid's plane.
			playerTrans.localPosition = new Vector3( playerTrans.localPosition.x, playerTrans.localPosition.y, 0 );
		}
	}

	public void DestroyPlayerModels()
	{
		foreach(MainMenu3DPlayerView view in m_3DPlayerViews)
		{
			// Each model's plinth is destroyed along with it.
			NGUITools.Destroy(view.PlayerPlinth.gameObject);
			NGUITools.Destroy(view.gameObject);
		}
		// Clearing makes HaveModelsBeenLoaded false and lets a respawn start indexing from zero
		// again.
		m_3DPlayerViews.Clear ();
		Resources.UnloadUnusedAssets ();

		StopAllCoroutines ();
		m_ball.SetActive (false);	
	}

	MainMenu3DPlayerView SpawnPlayerModel(Player p)
	{
		MainMenu3DPlayerView giantPlayerView = PlayerManager.LoadFrontEndPlayer( p.PlayerModelID );
		giantPlayerView.ShouldPlayedInjuredAnim = p.IsInjured;
		giantPlayerView.RefreshView(p.CurrentFitnessState);
		// Appending in call order is what ties list indices to match-day order.
		m_3DPlayerViews.Add ( giantPlayerView );
		return giantPlayerView;
	}

	public void RepositionGrids()
	{
		m_defendersGrid.Reposition ();
		m_midfieldersGrid.Reposition ();
		m_forwardsGrid.Reposition ();
	}

	public void RefreshPlayerModels()
	{
		DestroyPlayerModels ();
		SpawnPlayerModels ();
	}

	public void RefreshKits (bool forceRebake) {
		// Kits count as the active team's only for TeamID.Active, and forceRebake is dropped for
		// the passive team.
		m_kitAssigner.SetKits (skinnedMeshRenderers, m_teamID == TeamManager.TeamID.Active, m_teamID == TeamManager.TeamID.Active && forceRebake);
	}

	public IEnumerator SwapPlayers(int playerIndex1, int playerIndex2, System.Action finished=null)
	{
		m_ball.SetActive (false);
		StopAllCoroutines ();
		Team team = (m_teamID == TeamManager.TeamID.Active)?TeamManager.ActiveTeam:TeamManager.PassiveTeam;

		for (int i = 0; i < team.MatchDayPlayers.Count; ++i) 
		{
			// Every model faces forward and goes idle so the two runners start from a still
			// layout.
			m_3DPlayerViews [i].CachedTransform.rotation = Quaternion.Euler (new Vector3 (0, 180, 0));
			m_3DPlayerViews [i].SetToIdleAnimation ();
		}
		MainMenu3DPlayerView player1 = m_3DPlayerViews [playerIndex1];
		MainMenu3DPlayerView player2 = m_3DPlayerViews [playerIndex2];
		// The list entries swap at once, so indices follow the new order while the models are
		// still running.
		m_3DPlayerViews [playerIndex1] = player2;
		m_3DPlayerViews [playerIndex2] = player1;

		float duration = (player2.CachedTransform.position - player1.CachedTransform.position).magnitude / PLAYER_SPEED_FOR_SWAPPING;

		// Each runs toward the other's position as read at the moment of its call.
		player1.RunToPosition (player2.CachedTransform.position, duration);
		player2.RunToPosition (player1.CachedTransform.position, duration);

		// Passing is scheduled to resume when the runs are due to end.
		Invoke ("StartPassingBall", duration);
		yield return new WaitForSeconds (duration);
		// Kits follow the new slots after arrival: player1 now holds playerIndex2, and SetKit
		// receives that slot plus one, so slot 3 passes 4.
		m_kitAssigner.SetKit (player1.BodyRendererLOD1, true, playerIndex2 + 1, false);
		m_kitAssigner.SetKit (player2.BodyRendererLOD1, true, playerIndex1 + 1, false);
		
		if (finished != null) 
		{
			finished();
		}
	}

	public void ForceSwapPlayers(MainMenu3DPlayerView p1, MainMenu3DPlayerView p2)
	{
		// Places each model on the other's plinth and clears IsRunning; the order of
		// m_3DPlayerViews is left as it is.
		p1.CachedTransform.position = p2.PlayerPlinth.transform.position;
		p2.CachedTransform.position = p1.PlayerPlinth.transform.position;
		p1.IsRunning = false;
		p2.IsRunning = false;
	}

	/// <summary>
	/// Check if the line between two players is blocked
	/// </summary>
	bool CollisionDetection(MainMenu3DPlayerView view1, MainMenu3DPlayerView view2, float radius = 0.08f) 
	{
		float r2 = radius * radius;

		Vector3 position1 = view1.CachedTransform.position;
		Vector3 position2 = view2.CachedTransform.position;

		// The pass is treated as a ray from view1 toward view2, and only the other models are
		// tested against it.
		Vector3 direction = (position2 - position1).normalized;
		foreach (MainMenu3DPlayerView view in m_3DPlayerViews) 
		{
			if (view == view1 || view == view2) 
			{
				// Skip the two questionated players itself
				continue;
			}
			Vector3 position = view.CachedTransform.position;
			Vector3 v1 = position - position1;
			float d = v1.magnitude;
			// l is how far along the pass direction this player stands, the projection of its
			// offset from the passer.
			float l = Vector3.Dot(v1.normalized, direction) * d;
			if (l <= 0) 
			{
				// Not in the same direction, skip
				continue;
			} 
			else if (Mathf.Abs(l - d) < 0.001f) 
			{
				// Lies exactly on the line between the two players
				Vector3 v2 = position2 - position1;
				// A player exactly on the line blocks only when nearer to the passer than the
				// receiver is.
				if (v2.magnitude > d) 
				{
					// Blocked by someone else
					return true;
				}
			} 
			else 
			{
				// Check if the distance from the center of the player to the ball's path 
				// is bigger than the ball's radius
				float d2 = d * d - l * l;
				// d2 is the squared distance from this player to the pass line. With the default
				// radius, r2 is 0.0064, so a player 0.05 off the line (d2 = 0.0025) blocks, unless
				// he stands beyond the receiver.
				if (d2 <= r2 && l < (position2 - position1).magnitude) 
				{
					return true;
				}
			}
		}
		// No other model lies within the radius of the pass segment.
		return false;
	}

	void GetTheNextRandomPlayer() 
	{
		// Only non-injured players of this view's team are candidates. Their TeamIndex is compared
		// with positions in m_3DPlayerViews.
		allowedPlayerIndices.Clear ();
		Team team = (m_teamID == TeamManager.TeamID.Active)?TeamManager.ActiveTeam:TeamManager.PassiveTeam;

		foreach (Player p in team.MatchDayPlayers) 
		{
			if (!p.IsInjured) 
			{
				allowedPlayerIndices.Add (p.TeamIndex);
			}
		}

		// The chain shifts by one: the old next-receiver becomes the receiver before a new one is
		// drawn.
		m_nextPlayerIndex = m_nextNextPlayerIndex;
		m_nextPlayer = m_nextNextPlayer;

		List<int> allowedPlayerIndicesList = new List<int> ();
		foreach (int index in allowedPlayerIndices) 
		{
			allowedPlayerIndicesList.Add (index);
		}

		// If every player is injured the index keeps its old value and the search below starts
		// from it.
		if (allowedPlayerIndicesList.Count != 0) 
		{
			// Randomly pick the next player
			m_nextNextPlayerIndex = allowedPlayerIndicesList [Random.Range (0, allowedPlayerIndicesList.Count)];
		}

		// Probes forward from the pick, +1 modulo the model count, until the candidate is still,
		// differs from the new receiver and is uninjured; when the index is not allowed, the view
		// from the previous round stays in m_nextNextPlayer.
		while (true) 
		{
			int index = 0;
			foreach (MainMenu3DPlayerView view in m_3DPlayerViews) 
			{
				if (index == m_nextNextPlayerIndex && allowedPlayerIndices.Contains (m_nextNextPlayerIndex)) 
				{
					m_nextNextPlayer = view;
					break;
				}
				++index;
			}
			if (!m_nextNextPlayer.IsRunning && m_nextPlayerIndex != m_nextNextPlayerIndex && allowedPlayerIndices.Contains (m_nextNextPlayerIndex)) 
			{
				// Make sure our next player is currently still, not equal to the player next to him
				// and allowed (not injured)
				break;
			}
			// The index++. Find another.
			m_nextNextPlayerIndex = (m_nextNextPlayerIndex + 1) % m_3DPlayerViews.Count;
		}
	}

	public void StartPassingBall () 
	{
		// Clearing pending invokes and coroutines first makes every call restart the chain from
		// scratch, whether it comes from OnEnable, a swap or PositionPlayers.
		CancelInvoke("StartPassingBall");
		StopAllCoroutines ();
		// Set all the injured players back to the injured animation
		foreach (MainMenu3DPlayerView view in m_3DPlayerViews) 
		{
			// SwapPlayers sets every model idle, so injured models are put back into their pose
			// here.
			if (view.ShouldPlayedInjuredAnim) 
			{
				view.SetToInjuredAnimation();
			}
		}

		if( m_3DPlayerViews.Count != 0 ) 
		{
			m_currentPlayerIndex = Random.Range (0, m_3DPlayerViews.Count);
			m_currentPlayerIndex = 0;

			// Starting at index 0, the keeper passes first unless running, in which case the next
			// still model takes the ball.
			while (true) 
			{
				int index = 0;
				foreach (MainMenu3DPlayerView view in m_3DPlayerViews) 
				{
					if (index == m_currentPlayerIndex) 
					{
						m_currentPlayer = view;
						break;
					}
					++index;
				}
				if (!m_currentPlayer.IsRunning) 
				{
					break;
				}
				m_currentPlayerIndex = (m_currentPlayerIndex + 1) % m_3DPlayerViews.Count;
			}

			// Integer Random.Range excludes 9, so the search starts at 6, 7 or 8 and probes past
			// running, injured or passer-equal models.
			m_nextNextPlayerIndex = Random.Range (6, 9);

			while (true) 
			{
				int index = 0;
				foreach (MainMenu3DPlayerView view in m_3DPlayerViews) 
				{
					if (index == m_nextNextPlayerIndex) 
					{
						m_nextNextPlayer = view;
						break;
					}
					++index;
				}
				
				if (!m_nextNextPlayer.IsRunning && m_currentPlayerIndex != m_nextNextPlayerIndex && !m_nextNextPlayer.ShouldPlayedInjuredAnim) 
				{
					// Make sure our next player is
					// 1) currently still, 2) not equal to the player next to him, 3) not injured
					break;
				}
				// The index++. Find another
				m_nextNextPlayerIndex = (m_nextNextPlayerIndex + 1) % m_3DPlayerViews.Count;
			}

			// Shifts that pick into the receiver slot and draws a new next-receiver, so all three
			// roles are filled before the first pass.
			GetTheNextRandomPlayer ();
			// In case Editor mode change active-inactive state scence
			if (gameObject.activeInHierarchy) 
			{
				// No turning time and one second before the ball leaves.
				StartCoroutine (PassBall (0, 1));

			}
		}
	}

	IEnumerator PassBall(float turningDuration=0.2f, float passingDuration=1f) 
	{
		Transform currentPlayerTransform = m_currentPlayer.transform;
		Transform nextPlayerTransform = m_nextPlayer.transform;
		Transform nextNextPlayerTransform = m_nextNextPlayer.transform;

		float minimumLobDistance = 1.1f;
		bool isKeeper = (m_currentPlayerIndex == 0);
		// The keeper always lobs; others lob when the receiver is more than 1.1 units away.
		bool lob = (isKeeper) ? true : Vector3.Magnitude(nextPlayerTransform.position - currentPlayerTransform.position) > minimumLobDistance;
		// A pass counts as blocked when another model is near the line or the receiver is the
		// keeper.
		bool collided = CollisionDetection(m_currentPlayer, m_nextPlayer) || (m_nextPlayerIndex == 0);

		// Blocked passes use the lob curve, other long passes the lob-bounce curve, and short ones
		// stay flat with no height offset.
		if (collided) 
		{
			m_ballMovementY = m_ballLobbingCurve;
		}
		else if (lob) 
		{
			m_ballMovementY = m_ballLobbingBouncingCurve;
		}
		else 
		{
			m_ballMovementY = null;
		}

		// With both durations zero, as in outfield chains, no kick starts here, because this
		// passer's Pass action was already started during the previous flight.
		if (turningDuration != 0 || passingDuration != 0) 
		{
			if (isKeeper) 
			{
				m_ball.SetActive(true);
				m_currentPlayer.StartAction(MainMenu3DPlayerView.Action.Throw, nextPlayerTransform.position, turningDuration, passingDuration,
					turningDuration == 0 ? 0.45f : 0.65f, true, m_ballTransform);
			}
			else 
			{
				m_currentPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextPlayerTransform.position, turningDuration, passingDuration, 
				                            0, lob||collided, null);
			}
		}

		// Waits passingDuration of fixed time before the ball moves; with 0 it leaves after one
		// frame.
		float startingTime = Time.fixedTime;
		bool toTrap = true;
		while (true) 
		{
			yield return null;
			if (Time.fixedTime - startingTime >= passingDuration) 
			{
				break;
			}
		}
		Vector3 currentPlayerForward = (nextPlayerTransform.position - currentPlayerTransform.position).normalized;
		Vector3 ballStartingPos = m_ballTransform.position;

		Vector3 nextPlayerForward = (isKeeper) ? (nextNextPlayerTransform.position - nextPlayerTransform.position).normalized : ((nextNextPlayerTransform.position - nextPlayerTransform.position).normalized);
		Vector3 nextPlayerRight = Vector3.Cross (nextPlayerTransform.up, nextPlayerForward);
		// Target point: for an outfield receiver 0.08 ahead along its next pass and 0.04 to the
		// side; for the keeper 0.18 up and 0.04 back toward the passer.
		Vector3 ballEndingPos = (isKeeper) ? (nextPlayerTransform.position + nextPlayerForward * 0.08f + nextPlayerRight * 0.04f) : (m_nextPlayerIndex != 0 ? (nextPlayerTransform.position + nextPlayerForward * 0.08f + nextPlayerRight * 0.04f) : (nextPlayerTransform.position + new Vector3 (0, 0.18f, 0) + currentPlayerForward * (-0.04f)));

		float distance = (ballEndingPos - ballStartingPos).magnitude;
		// Lobs and throws use distance / 1.1 as speed, so every one takes 1.1 seconds; ground
		// passes move at 0.5 units per second, so 0.4 units take 0.8 seconds.
		float speed = (isKeeper) ? distance / minimumLobDistance : (lob || collided) ? distance / minimumLobDistance : 0.5f;
		float totalTime = distance / speed;

		float nextPlayerPassingDuration = 0.8f;
		float nextPlayerTurningDuration = 0.5f;

		Vector3 originalRight = currentPlayerTransform.right;
		Vector3 direction = (ballEndingPos - ballStartingPos).normalized;
		m_ballTransform.position = ballStartingPos;
		m_ballTransform.rotation = Quaternion.AngleAxis (Time.fixedTime, originalRight);
		// lob1 and collided1 describe the following pass; a long one makes the next-receiver wave
		// toward the receiver now.
		bool lob1 = Vector3.Magnitude(nextNextPlayerTransform.position - nextPlayerTransform.position) > minimumLobDistance;
		if (lob1) 
		{
			m_nextNextPlayer.StartAction(MainMenu3DPlayerView.Action.Wave, nextPlayerTransform.position,0.5f, 1, 0, false, null);

		}
		bool collided1 = CollisionDetection(m_nextPlayer, m_nextNextPlayer);
		startingTime = Time.fixedTime;
		while (true) 
		{
			yield return null;
			float deltaTime = Time.fixedTime - startingTime;
			float t = deltaTime * speed;

			if (toTrap) 
			{
				// The receiver's action starts once per pass, timed against totalTime with a 0.8
				// second pass and 0.5 second turn: at 2.0 it waits until 0.7 seconds have passed,
				// at 1.1 it starts at once with a 0.3 second turn, and at 0.5 it starts at once
				// with 0.3 passed as its fifth argument.
				if (totalTime > nextPlayerPassingDuration + nextPlayerTurningDuration) 
				{
					if (deltaTime > (totalTime - nextPlayerPassingDuration - nextPlayerTurningDuration)) 
					{ 
						toTrap = false;
						if (m_nextPlayerIndex != 0) 
						{
							m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, nextPlayerTurningDuration,
								1, 0, lob1 || collided1, null);
						} 
						else 
						{
							m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, nextPlayerTurningDuration,
								1, 0, false, m_ballTransform);
						}
					}
				} 
				else if (totalTime > nextPlayerPassingDuration) 
				{
					toTrap = false;
					if (m_nextPlayerIndex != 0) 
					{
						m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, totalTime - nextPlayerPassingDuration,
							1, 0, lob1 || collided1, null);
					} 
					else 
					{
						m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, totalTime - 0.2f,
							nextPlayerPassingDuration, 0, false, m_ballTransform);
					}
				} 
				else 
				{
					toTrap = false;
					if (m_nextPlayerIndex != 0) 
					{
						m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Pass, nextNextPlayerTransform.position, 0,
							1, nextPlayerPassingDuration - totalTime, lob1 || collided1, null);
					} 
					else 
					{
						m_nextPlayer.StartAction(MainMenu3DPlayerView.Action.Catch, currentPlayerTransform.position, 0,
							1, nextPlayerPassingDuration - totalTime, false, m_ballTransform);
					}
				}
			}
			

			if (t <= distance) 
			{
				// t is distance travelled along the straight line; the curve adds height sampled
				// at the fraction t / distance.
				m_ballTransform.position = t * direction + ballStartingPos + (m_ballMovementY != null ? new Vector3 (0, m_ballMovementY.Evaluate (t / distance), 0) : new Vector3 (0, 0, 0));
				// Spin rate grows with pass speed.
				m_ballTransform.rotation = Quaternion.AngleAxis (Time.fixedTime * 360 * speed * 5, originalRight);
			} 
			else 
			{
				// On arrival the ball snaps to the end point plus the curve's final height.
				m_ballTransform.position = ballEndingPos + (m_ballMovementY != null ? new Vector3 (0, m_ballMovementY.Evaluate (1), 0) : new Vector3 (0, 0, 0));
				m_ballTransform.rotation = Quaternion.AngleAxis (Time.fixedTime, originalRight);
				// The receiver becomes the passer and a new next-receiver is drawn before the next
				// PassBall starts.
				m_currentPlayerIndex = m_nextPlayerIndex;
				m_currentPlayer = m_nextPlayer;
				GetTheNextRandomPlayer();
				// The keeper gets a 0.2 second turn and 1 second wind-up; outfield players chain
				// with no wait because their kick is already under way.
				StartCoroutine(m_currentPlayerIndex == 0 ? PassBall(0.2f, 1) : PassBall(0, 0));
				break;
			}
		}
	}
}
