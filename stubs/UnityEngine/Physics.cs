// Plain stand-in of the Unity engine: physics (rigidbodies integrate velocity; colliders are world AABBs or spheres; trigger and collision messages, no response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }


		internal void Integrate(float dt)
		{
			if (dt <= 0) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0) velocity *= Math.Max(0, 1 - drag * dt);
			if (angularDrag > 0) angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public abstract Bounds bounds { get; }
		public virtual Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
		internal virtual bool Overlaps(Collider o) => o is SphereCollider s ? s.Overlaps(this) : bounds.Intersects(o.bounds);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2);
		public override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = transform.TransformPoint(center), d = p - c;
			return d.magnitude <= worldRadius ? p : c + d.normalized * worldRadius;
		}
		internal override bool Overlaps(Collider o)
		{
			Vector3 c = transform.TransformPoint(center);
			return (o.ClosestPoint(c) - c).sqrMagnitude <= worldRadius * worldRadius;
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_point;
		public Vector3 point => m_point;
	}

	public class Collision
	{
		internal ContactPoint[] m_contacts;
		internal Collider m_collider;
		public Collider collider => m_collider;
		public GameObject gameObject => m_collider.gameObject;
		public ContactPoint[] contacts => m_contacts;
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static readonly Dictionary<(Collider, Collider), bool> s_touching = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset()
		{
			s_touching.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		/// <summary>
		/// Overlapping colliders are never pushed apart here, unlike Unity's solver.
		/// </summary>
		internal static void Simulate(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in EngineHost.s_objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is Rigidbody rb) rb.Integrate(dt);
					else if (c is Collider col && col.enabled) colliders.Add(col);
				}
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!a.Overlaps(b) || a.attachedRigidbody is Rigidbody body && body == b.attachedRigidbody) continue;
					var key = a.m_id < b.m_id ? (a, b) : (b, a);
					now.Add(key);
					// Pairs are reported here even when neither collider has an attached
					// Rigidbody, and no Stay message is ever sent; Unity raises these events only
					// when at least one of the two has a Rigidbody, and it also sends
					// OnTriggerStay or OnCollisionStay each step they keep touching.
					if (!s_touching.ContainsKey(key)) { s_touching[key] = a.isTrigger || b.isTrigger; Begin(key.Item1, key.Item2, s_touching[key]); }
				}
			foreach (var pair in new List<KeyValuePair<(Collider, Collider), bool>>(s_touching))
			{
				if (now.Contains(pair.Key)) continue;
				s_touching.Remove(pair.Key);
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (Object.IsNull(a) || Object.IsNull(b) || !a.enabled || !b.enabled) continue;
				// Only trigger pairs get an exit message here; Unity also sends OnCollisionExit
				// when solid colliders separate.
				if (pair.Value) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
			}
		}

		static void Begin(Collider a, Collider b, bool trigger)
		{
			if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
			else { Send(a, "OnCollisionEnter", Contact(a, b)); Send(b, "OnCollisionEnter", Contact(b, a)); }
		}

		// What `self` is told about touching `other`: the point of other's shape nearest to self's centre.
		static Collision Contact(Collider self, Collider other)
		{
			Vector3 p = other.ClosestPoint(self.bounds.center);
			ContactPoint cp = new ContactPoint { m_point = p };
			return new Collision { m_collider = other, m_contacts = new[] { cp } };
		}

		static void Send(Collider to, string message, object arg)
		{
			if (Object.IsNull(to)) return;
			EngineHost.SendMessage(to.gameObject, message, arg);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject) EngineHost.SendMessage(rb.gameObject, message, arg);
		}
	}
}
