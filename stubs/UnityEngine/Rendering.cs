// Stand-in for the Unity engine (not the engine's code): what the scripts use of rendering, which draws
// nothing but keeps real state — Renderer/MeshRenderer (materials, instance material on first access,
// bounds from the mesh and the transform), MeshFilter, Mesh (real vertices, triangles, uv, colors,
// bounds), Material (properties by name), Shader, Texture/Texture2D (real pixels), Camera (orthographic
// and perspective screen/world conversion over the whole Screen), TextMesh, Font, Collider, GUILayer,
// LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps rendering state without drawing anything: renderers and mesh filters swap in their own
	/// copy of a shared material or mesh on first access, materials store properties by name,
	/// meshes and textures hold real arrays, and cameras map between world and screen over the
	/// whole Screen. Renderer and MeshFilter clones map their materials and mesh through the
	/// Cloner.
	/// </summary>
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public struct LayerMask
	{
		// The project's layers: the engine's built-in ones, then the user layers from 8.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Hud", "HudBorder", "HudTV", "HudGamepad", "OnlyTV", "Paintings", "NormalMode", "ChallengeMode", "AfterTutorialMode" };

		int mask;

		public int value
		{
			get { return mask; }
			set { mask = value; }
		}

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Never returns null: an unknown name makes and caches a new Shader with that name, unlike
		/// Unity, which returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.name = name;
				s.isAsset = true;
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;
		FilterMode filter = FilterMode.Bilinear;

		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }

		public FilterMode filterMode
		{
			get { return filter; }
			set { filter = value; }
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			Texture t = (Texture)source;
			w = t.w;
			h = t.h;
			filter = t.filter;
		}
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		Texture2D() : this(0, 0) { }

		public Color GetPixel(int x, int y)
		{
			// Clamped at the edges, as a clamp-mode texture.
			x = Math.Max(0, Math.Min(w - 1, x));
			y = Math.Max(0, Math.Min(h - 1, y));
			return pixels[y * w + x];
		}

		// Row by row from the bottom-left corner.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color;
		}

		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }

		/// <summary>
		/// Does nothing here, since SetPixel and SetPixels already change the pixels that GetPixel
		/// reads; in Unity, pixel changes reach the GPU only through Apply.
		/// </summary>
		public void Apply() { }

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			pixels = (Color[])((Texture2D)source).pixels.Clone();
		}
	}

	public class Material : Object
	{
		Shader materialShader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		// A blank material for the host or a test ("_Color" white).
		public Material() { colors["_Color"] = Color.white; }

		public Material(Material source) { CopyFrom(source, null); }

		public Shader shader
		{
			get { return materialShader; }
			set { materialShader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		/// <summary>
		/// True for "_Color" and "_MainTex" whatever the shader, and for any other name once it has
		/// been set; in Unity the answer depends on the material's shader.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName)
				|| textures.ContainsKey(propertyName) || offsets.ContainsKey(propertyName) || scales.ContainsKey(propertyName);
		}

		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0); }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			Material m = (Material)source;
			name = m.name;
			materialShader = m.materialShader;
			Fill(colors, m.colors);
			Fill(floats, m.floats);
			Fill(textures, m.textures);
			Fill(offsets, m.offsets);
			Fill(scales, m.scales);
		}

		static void Fill<T>(Dictionary<string, T> into, Dictionary<string, T> from)
		{
			into.Clear();
			foreach (KeyValuePair<string, T> pair in from) into[pair.Key] = pair.Value;
		}
	}

	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		int[] meshTriangles = new int[0];
		Vector2[] meshUv = new Vector2[0];
		Color[] meshColors = new Color[0];
		Bounds meshBounds;

		public Mesh() { }

		// The arrays are copied in and out, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set { meshVertices = (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public int[] triangles
		{
			get { return (int[])meshTriangles.Clone(); }
			set { meshTriangles = (int[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])meshUv.Clone(); }
			set { meshUv = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])meshColors.Clone(); }
			set { meshColors = (Color[])value.Clone(); }
		}

		public Bounds bounds
		{
			get { return meshBounds; }
			set { meshBounds = value; }
		}

		public void RecalculateBounds()
		{
			if (meshVertices.Length == 0) { meshBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = meshVertices[0], max = meshVertices[0];
			foreach (Vector3 v in meshVertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			meshBounds = Bounds.FromMinMax(min, max);
		}

		public void Clear()
		{
			meshVertices = new Vector3[0];
			meshTriangles = new int[0];
			meshUv = new Vector2[0];
			meshColors = new Color[0];
			meshBounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		/// <summary>
		/// An empty body: the mesh data is left as it is, where Unity may reorder the vertex and
		/// triangle data for rendering.
		/// </summary>
		public void Optimize() { }

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			Mesh m = (Mesh)source;
			meshVertices = (Vector3[])m.meshVertices.Clone();
			meshTriangles = (int[])m.meshTriangles.Clone();
			meshUv = (Vector2[])m.meshUv.Clone();
			meshColors = (Color[])m.meshColors.Clone();
			meshBounds = m.meshBounds;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		// The object's own copy of the shared mesh, made on first access.
		public Mesh mesh
		{
			get
			{
				if (!instanced && shared != null)
				{
					Mesh copy = new Mesh();
					copy.CopyFrom(shared, null);
					copy.name = shared.name + " Instance";
					shared = copy;
				}
				instanced = true;
				if (shared == null) shared = new Mesh();
				return shared;
			}
			set { shared = value; instanced = true; }
		}

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			shared = (Mesh)cloner.Map(((MeshFilter)source).shared);
			instanced = false;
		}
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool[] instanced = new bool[0];
		bool isEnabled = true;

		public bool castShadows = true;
		public bool receiveShadows = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set
			{
				shared = (Material[])value.Clone();
				instanced = new bool[shared.Length];
			}
		}

		// The renderer's own copy of its shared material, made on first access (a blank one if none).
		public Material material
		{
			get
			{
				if (shared.Length == 0) sharedMaterial = new Material();
				return Instance(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[shared.Length];
				for (int i = 0; i < shared.Length; i++) result[i] = Instance(i);
				return result;
			}
			set
			{
				sharedMaterials = value;
				for (int i = 0; i < instanced.Length; i++) instanced[i] = true;
			}
		}

		Material Instance(int index)
		{
			if (!instanced[index])
			{
				instanced[index] = true;
				if (shared[index] != null)
				{
					Material copy = new Material(shared[index]);
					copy.name = shared[index].name + " (Instance)";
					shared[index] = copy;
				}
			}
			return shared[index];
		}

		// The world box of the mesh's bounds (a point at the object's position without a mesh).
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh m = filter != null ? filter.sharedMesh : null;
				Bounds local = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					Vector3 p = transform.TransformPoint(corner);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return Bounds.FromMinMax(min, max);
			}
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			Renderer r = (Renderer)source;
			shared = (Material[])r.shared.Clone();
			for (int i = 0; i < shared.Length; i++) shared[i] = (Material)cloner.Map(shared[i]);
			instanced = new bool[shared.Length];
			isEnabled = r.isEnabled;
			castShadows = r.castShadows;
			receiveShadows = r.receiveShadows;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			isTrigger = ((Collider)source).isTrigger;
			enabled = ((Collider)source).enabled;
		}
	}

	public class GUILayer : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		float fixedAspect = -1f;

		// Screen.width / Screen.height unless set.
		public float aspect
		{
			get { return fixedAspect > 0 ? fixedAspect : (float)Screen.width / Screen.height; }
			set { fixedAspect = value; }
		}

		/// <summary>
		/// Always the whole screen in this stub, unlike Unity, where it follows the camera's
		/// viewport rect.
		/// </summary>
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

		// Half extents of the view at distance z in front of the camera.
		Vector2 HalfView(float z)
		{
			float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		// x, y in pixels from the bottom-left corner; z = distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(local.z);
			float sx = half.x == 0 ? 0 : local.x / half.x;
			float sy = half.y == 0 ? 0 : local.y / half.y;
			return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			Camera c = (Camera)source;
			orthographic = c.orthographic;
			orthographicSize = c.orthographicSize;
			fieldOfView = c.fieldOfView;
			nearClipPlane = c.nearClipPlane;
			farClipPlane = c.farClipPlane;
			fixedAspect = c.fixedAspect;
		}
	}

	public class Font : Object
	{
		Material fontMaterial;

		public Material material
		{
			get { return fontMaterial; }
			set { fontMaterial = value; }
		}

		internal override void CopyFrom(Object source, Cloner cloner) { fontMaterial = ((Font)source).fontMaterial; }
	}

	public class TextMesh : Component
	{
		string content = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public Color color = Color.white;

		public string text
		{
			get { return content; }
			set { content = value; }
		}

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			TextMesh t = (TextMesh)source;
			content = t.content;
			font = t.font;
			fontSize = t.fontSize;
			characterSize = t.characterSize;
			anchor = t.anchor;
			color = t.color;
		}
	}
}
