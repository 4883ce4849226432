// Plain stand-in of the Unity engine: rendering (Camera, Screen, materials, renderers, textures, meshes, TextMesh); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// The new size applies at once here; Unity applies it when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>Pinhole projection: x, y in pixels from the bottom left, z the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
			return h == 0 ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0)
				: new Vector3((0.5f + l.x / (h * aspect) * 0.5f) * Screen.width, (0.5f + l.y / h * 0.5f) * Screen.height, l.z);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here; Unity returns null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader shader) { name = shader?.name ?? ""; }
		public Material(Material source) { name = source.name; foreach (var p in source.m_props) m_props[p.Key] = p.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string prop, Color c) => m_props[prop] = c;
		public Color GetColor(string prop) => m_props.TryGetValue(prop, out object v) && v is Color c ? c : Color.white;
		public void SetTexture(string prop, Texture t) => m_props[prop] = t;
		public Texture GetTexture(string prop) => m_props.TryGetValue(prop, out object v) ? v as Texture : null;
		public void SetFloat(string prop, float f) => m_props[prop] = f;
		public float GetFloat(string prop) => m_props.TryGetValue(prop, out object v) && v is float f ? f : 0;
		internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };
	}

	public class Renderer : Component
	{
		internal Material[] m_materials = new Material[0];
		bool m_instanced;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		/// <summary>
		/// A box at the position, sized by the lossy scale; Unity's bounds enclose the rendered
		/// mesh.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_instanced = false; }
		}
		/// <summary>Like Unity, the first use makes this renderer's own copy of its shared materials.</summary>
		public Material material
		{
			get { Instance(); return m_materials.Length > 0 ? m_materials[0] : null; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		void Instance()
		{
			if (m_instanced) return;
			m_instanced = true;
			if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) { name = "Default-Material" } };
			for (int i = 0; i < m_materials.Length; i++)
				if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; } = new Mesh();
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	/// <summary>A blank texture holding its pixels in memory (white until set).</summary>
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
			Array.Fill(m_pixels, Color.white);
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public void Apply() { } // Unity uploads the pixels to the GPU here; nothing is drawn in the stand-in.
		internal override Object CloneAsset() { Texture2D t = (Texture2D)base.CloneAsset(); t.m_pixels = (Color[])m_pixels.Clone(); return t; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class GUIStyle
	{
	}
}
