// Stand-in for UnityEngine's cameras, lights, renderers, materials, textures, fonts and particles: they hold their state and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;

		internal override void OnAttached() { cameras.Add(this); }
		internal override void OnDetached() { cameras.Remove(this); }

		/// <summary>The first live camera tagged MainCamera.</summary>
		public static Camera main { get { return cameras.FirstOrDefault(c => c.live && c.gameObject.tag == "MainCamera"); } }
		/// <summary>
		/// Unity sets current only while a camera renders, and it is null otherwise; here it is
		/// always main.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return cameras.Where(c => c.live).ToArray(); } }

		/// <summary>
		/// Unity takes aspect from the camera's pixel rectangle and lets it be set; here it is
		/// read-only screen width over height.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Transform t = transform;
			float h = HalfHeight(1f);
			Vector3 offset = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, 0f);
			if (orthographic)
				return new Ray(t.position + t.rotation * offset, t.forward);
			// Unity starts this ray on the near clip plane, not at the camera's position.
			return new Ray(t.position, t.rotation * (offset + Vector3.forward));
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float h = HalfHeight(orthographic ? 1f : Mathf.Abs(local.z));
			if (h == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float h = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
			return t.position + t.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public Color color = Color.white;
		public LightType type = LightType.Point;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		Material[] sharedMaterialsValue = new Material[0];
		MaterialPropertyBlock properties;

		/// <summary>A unit box at the object, scaled with it.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
			}
		}

		/// <summary>
		/// Unity's isVisible means some camera drew the renderer; here only enabled and the active
		/// hierarchy count.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get
			{
				// Unity answers null when there are no materials; this stub makes and keeps a
				// material with no shader, named after the object.
				if (sharedMaterialsValue.Length == 0)
					sharedMaterialsValue = new[] { new Material((Shader)null) { name = name } };
				return sharedMaterialsValue[0];
			}
			set { sharedMaterialsValue = new[] { value }; }
		}

		/// <summary>
		/// Unity's sharedMaterials and materials getters return copies; here both return the
		/// renderer's own array, so writes into it stick.
		/// </summary>
		public Material[] sharedMaterials { get { return sharedMaterialsValue; } set { sharedMaterialsValue = value ?? new Material[0]; } }

		/// <summary>Unity hands each renderer its own copy of the material on first use.</summary>
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (!shared.name.EndsWith(" (Instance)"))
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
					sharedMaterialsValue[0] = shared;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials { get { return sharedMaterialsValue; } set { sharedMaterials = value; } }

		public void SetPropertyBlock(MaterialPropertyBlock block) { properties = block; }

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (properties != null)
				dest.CopyFrom(properties);
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		/// <summary>
		/// Unity returns null for an unknown shader; this stub makes one for any name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		/// <summary>One number per property name, the same for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public void Clear() { values.Clear(); }
		public void SetColor(int nameID, Color value) { values[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { values[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public float GetFloat(int nameID) { object v; return values.TryGetValue(nameID, out v) && v is float ? (float)v : 0f; }
		public Color GetColor(int nameID) { object v; return values.TryGetValue(nameID, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
		public bool isEmpty { get { return values.Count == 0; } }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			foreach (KeyValuePair<int, object> pair in other.values)
				values[pair.Key] = pair.Value;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public Shader shader;
		public Texture mainTexture;
		public int renderQueue = -1;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (KeyValuePair<int, object> pair in source.values)
				values[pair.Key] = pair.Value;
		}

		Material() : this((Shader)null) { }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		/// <summary>
		/// Unity asks whether the shader declares the property; here it means only that a value was
		/// stored under that name.
		/// </summary>
		public bool HasProperty(string name) { return values.ContainsKey(Shader.PropertyToID(name)); }
		public void SetColor(int nameID, Color value) { values[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public Color GetColor(int nameID) { object v; return values.TryGetValue(nameID, out v) && v is Color ? (Color)v : Color.white; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public void SetFloat(int nameID, float value) { values[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public float GetFloat(int nameID) { object v; return values.TryGetValue(nameID, out v) && v is float ? (float)v : 0f; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public void SetTexture(string name, Texture value) { values[Shader.PropertyToID(name)] = value; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

		/// <summary>
		/// mipmap is ignored here; Unity would give the texture a mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		Texture2D() : this(1, 1) { }

		public TextureFormat format { get; private set; }

		/// <summary>
		/// Out-of-range coordinates always clamp here, where Unity clamps or repeats according to
		/// the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void Apply() { }

		/// <summary>Reads the screen, which nothing draws on here: the area comes out black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
			}
		}

		/// <summary>The pixels as a PNG file (8-bit RGBA, rows from the top).</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteBigEndian(chunk, data.Length + 8, ~crc);
			stream.Write(chunk, 0, chunk.Length);
		}
	}

	public class Font : Object { }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true;
		public float duration = 5f;
		public bool playOnAwake = true;
		public Color startColor = Color.white;

		public bool isPlaying { get; private set; }
		/// <summary>
		/// A paused system counts as stopped here; Unity's isStopped stays false while paused.
		/// </summary>
		public bool isStopped { get { return !isPlaying; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; ForChildren(withChildren, p => p.isPlaying = true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; ForChildren(withChildren, p => p.isPlaying = false); }
		/// <summary>
		/// Unity's Pause also pauses children by default; here only this system pauses.
		/// </summary>
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// Clear and Emit do nothing here; Unity removes or spawns particles.
		/// </summary>
		public void Clear() { }
		public void Emit(int count) { }

		void ForChildren(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren)
				return;
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
			{
				if (p != this)
					action(p);
			}
		}
	}
}
