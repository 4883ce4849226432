/*
 * Tests for FireworksSequencer, FlagWaver, DestroyOnLoad, DebugModeManager and PlayerDropDrag.
 * Each test adds one component to a new GameObject through EngineHost, setting private fields by
 * name. It then advances time with Step or Run at chosen frame lengths and reads fields back by
 * name. Near and Tap are shared helpers for comparing vectors and for one-frame key presses.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs that need only the engine (issue 2): each first-commit class built as a scene would build it and stepped frame by frame.
/// </summary>
public class EngineJobsTests
{
	public EngineJobsTests()
	{
		// EngineHost is static, so each test starts from a reset host with no objects, input or
		// logged exceptions left over.
		EngineHost.Reset();
	}

	/// <summary>
	/// Each firework starts in a chosen active state, so the test can see which ones the sequencer
	/// turns on and that it leaves an already active one alone.
	/// </summary>
	static GameObject Firework(string name, bool on)
	{
		GameObject go = new GameObject(name);
		go.SetActive(on);
		return go;
	}

	static object Group(float wait, params GameObject[] fireworks)
	{
		// SequenceGroup is a non-public nested type. It is looked up by reflection and created
		// with its non-public constructor allowed, and its fields are then set by name.
		Type type = typeof(FireworksSequencer).GetNestedType("SequenceGroup", BindingFlags.NonPublic);
		object group = Activator.CreateInstance(type, true);
		EngineHost.SetField(group, "m_fireworks", fireworks);
		EngineHost.SetField(group, "m_timeUntilNextSequence", wait);
		return group;
	}

	[Fact]
	public void FireworksSequencer_StartsEachGroupAfterThePreviousGroupsWait()
	{
		GameObject a = Firework("a", false), alreadyOn = Firework("on", true), b = Firework("b", false), c = Firework("c", false);
		FireworksSequencer sequencer = EngineHost.AddComponent<FireworksSequencer>(new GameObject("Fireworks"),
			("m_sequenceGroups", new[] { Group(1f, a, alreadyOn), Group(2f, b), Group(-1f, c) }));

		// The first group is already on right after the component is added, before any step.
		Assert.True(a.activeSelf && alreadyOn.activeSelf);
		Assert.False(b.activeSelf);
		// In 0.25 s frames, 0.75 s is still short of the first group's 1 s wait. The next frame
		// reaches 1 s and turns b on. The second group's 2 s is then 1.75 + 0.25 s, and that frame
		// turns c on.
		EngineHost.Run(0.75f, 0.25f);
		Assert.False(b.activeSelf);
		EngineHost.Step(0.25f);
		Assert.True(b.activeSelf);
		EngineHost.Run(1.75f, 0.25f);
		Assert.False(c.activeSelf);
		EngineHost.Step(0.25f);
		Assert.True(c.activeSelf);

		// The last group's wait is never read: the sequence stays on it and nothing is turned off.
		EngineHost.Run(2f, 0.25f);
		// Index 2 is the last group.
		Assert.Equal(2, EngineHost.GetField<int>(sequencer, "m_currentSequenceGroup"));
		Assert.True(a.activeSelf && alreadyOn.activeSelf && b.activeSelf && c.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FlagWaver_FlipsDirectionEachDurationKeepingTheOvershoot()
	{
		FlagWaver flag = EngineHost.AddComponent<FlagWaver>(new GameObject("Flag"), ("m_duration_min", 1f), ("m_duration_max", 1f));

		// With both duration bounds at 1 s, three 0.3 s frames reach 0.9 s and the direction is
		// still 1.
		EngineHost.Run(0.9f, 0.3f);
		Assert.Equal(1, EngineHost.GetField<int>(flag, "m_direction"));
		EngineHost.Step(0.3f);
		Assert.Equal(-1, EngineHost.GetField<int>(flag, "m_direction"));
		// The fourth frame reaches 1.2 s. The direction flips and the timer keeps the 0.2 s past
		// the duration. Three more frames give 0.2 + 0.9 = 1.1, so it flips back with 0.1 left.
		Assert.Equal(0.2f, EngineHost.GetField<float>(flag, "m_timer"), 4);
		EngineHost.Run(0.9f, 0.3f);
		Assert.Equal(1, EngineHost.GetField<int>(flag, "m_direction"));
		Assert.Equal(0.1f, EngineHost.GetField<float>(flag, "m_timer"), 4);
	}

	[Fact]
	public void DestroyOnLoad_DestroysItsObjectOnAwakeUnlessInactive()
	{
		GameObject doomed = new GameObject("Doomed"), kept = new GameObject("Kept");
		EngineHost.AddComponent<DestroyOnLoad>(doomed);
		EngineHost.AddComponent<DestroyOnLoad>(kept, ("m_active", false));

		EngineHost.Step();

		// Compares with null through UnityEngine.Object equality, which reports a destroyed object
		// as null.
		Assert.True(doomed == null);
		Assert.True(kept != null);
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");
	}

	/// <summary>
	/// The key is held for exactly one frame and then released, so one press gives one action.
	/// </summary>
	static void Tap(KeyCode key)
	{
		EngineHost.PressKey(key);
		EngineHost.Step();
		EngineHost.ReleaseKey(key);
	}

	[Fact]
	public void DebugModeManager_KeysPickViewsAndTheCustomViewFlies()
	{
		GameObject manager = new GameObject("Debug");
		EngineHost.AddComponent<DebugModeManager>(manager);
		// The step lets the manager create its camera. GetComponentInChildren is told to include
		// inactive objects because the camera starts inactive.
		EngineHost.Step();
		Camera camera = manager.GetComponentInChildren<Camera>(true);
		Assert.False(camera.gameObject.activeSelf);
		Assert.Equal(100000f, camera.farClipPlane);

		// Alpha1 and Alpha2 each turn the camera on, and Alpha0 turns it off again.
		foreach (KeyCode key in new[] { KeyCode.Alpha1, KeyCode.Alpha2 })
		{
			Tap(key);
			Assert.True(camera.gameObject.activeSelf);
			Tap(KeyCode.Alpha0);
			Assert.False(camera.gameObject.activeSelf);
		}
		// Alpha3 to Alpha5 all put the camera at (52, 5, 0), pitched 10 degrees, with yaws of -90,
		// -130 and -50 degrees.
		foreach ((KeyCode key, float yaw) in new[] { (KeyCode.Alpha3, -90f), (KeyCode.Alpha4, -130f), (KeyCode.Alpha5, -50f) })
		{
			Tap(key);
			Assert.True(camera.gameObject.activeSelf);
			Near(new Vector3(52, 5, 0), camera.transform.position);
			Assert.True(Quaternion.Euler(10, yaw, 0) == camera.transform.rotation);
		}

		// CUSTOM starts at (0, 2, 0) looking along +x: W moves 0.2 forward, D 0.2 right, the right arrow turns 1 degree.
		Tap(KeyCode.Alpha6);
		Near(new Vector3(0, 2, 0), camera.transform.position);
		EngineHost.PressKey(KeyCode.W);
		// Holding W for five 1/30 s frames moves 5 x 0.2 = 1 along +x.
		EngineHost.Run(5 / 30f);
		EngineHost.ReleaseKey(KeyCode.W);
		Assert.Equal(1f, camera.transform.position.x, 4);
		Tap(KeyCode.D);
		// Facing +x, one frame of D moves the camera 0.2 toward -z.
		Near(new Vector3(1, 2, -0.2f), camera.transform.position);
		Tap(KeyCode.RightArrow);
		Tap(KeyCode.UpArrow);
		// The yaw goes from 90 to 91 degrees and the pitch from 0 to 1 degree.
		Assert.True(Quaternion.Euler(1, 91, 0) == camera.transform.rotation);

		Tap(KeyCode.Alpha0);
		Assert.False(camera.gameObject.activeSelf);
	}

	[Fact]
	public void PlayerDropDrag_SwapsPlacesWithAPlayerViewSurfaceOnly()
	{
		// Only view carries the player_view tag.
		GameObject item = new GameObject("Item"), view = new GameObject("View") { tag = "player_view" }, other = new GameObject("Other");
		item.transform.position = new Vector3(1, 0, 0);
		view.transform.position = new Vector3(5, 0, 0);
		other.transform.position = new Vector3(9, 0, 0);
		BoxCollider collider = item.AddComponent<BoxCollider>();
		PlayerDropDrag drag = EngineHost.AddComponent<PlayerDropDrag>(item, ("m_collider", collider));

		// Dragging turns the item's collider off. Dropping on the untagged object leaves both
		// objects where they were and turns the collider back on.
		drag.StartDragging();
		Assert.False(collider.enabled);
		drag.StopDragging(other);
		Near(new Vector3(1, 0, 0), item.transform.position);
		Near(new Vector3(9, 0, 0), other.transform.position);
		Assert.True(collider.enabled);

		drag.StartDragging();
		// On the tagged object the two trade places: the item goes to (5, 0, 0) and the view to
		// the item's old (1, 0, 0).
		drag.StopDragging(view);
		Near(new Vector3(5, 0, 0), item.transform.position);
		Near(new Vector3(1, 0, 0), view.transform.position);
		Assert.True(collider.enabled);
	}
}
