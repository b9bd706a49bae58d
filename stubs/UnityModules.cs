// Stand-in for the Unity engine's modules (the engine is not rebuilt): transforms, camera, physics, rendering,
// textures, input, UI, event system, events and post-processing, with only the members the scripts call.
// Nothing is drawn: an image read back from a camera is blank, at the size asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition = Vector3.zero, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal override void OnCloned()
		{
			children = new List<Transform>();
			parentTransform = null;
		}

		public Transform parent { get => parentTransform; set => SetParent(value); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			// Unity also adjusts the local scale to keep the world scale when worldPositionStays
			// is true; this stub keeps only the position and the rotation.
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
		}

		public void SetAsLastSibling()
		{
			// With no parent this throws NullReferenceException in the stub, while Unity moves a
			// root object to the end of the scene's root list.
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parent == null ? p : parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parent != null) p = parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 anchoredPosition, sizeDelta;
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
		public bool orthographic;
		public RenderTexture targetTexture;
		bool customProjection;
		Matrix4x4 projection;

		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera; this stub ignores tags and
		/// takes any enabled camera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
		public float aspect => (float)Screen.width / Screen.height;

		// Worked out from the fields until it is set, and again after ResetProjectionMatrix.
		public Matrix4x4 projectionMatrix
		{
			get => customProjection ? projection : orthographic
				? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
				: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			set { projection = value; customProjection = true; }
		}
		public void ResetProjectionMatrix() => customProjection = false;

		public Ray ViewportPointToRay(Vector3 p)
		{
			float dx = 2 * p.x - 1, dy = 2 * p.y - 1, h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 offset = transform.right * (dx * h * aspect) + transform.up * (dy * h);
			return orthographic ? new Ray(transform.position + offset, transform.forward) : new Ray(transform.position, transform.forward + offset);
		}

		// The renderer is not rebuilt: nothing is drawn.
		public void Render() { }
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// Slab test in the collider's own space, where t stays the world distance along the normalised direction.
		internal bool Hit(Vector3 origin, Vector3 direction, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + direction.normalized) - o;
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; ++i)
			{
				float lo = center[i] - size[i] / 2, hi = center[i] + size[i] / 2;
				if (MathF.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo || o[i] > hi) far = -1;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				near = MathF.Max(near, MathF.Min(t1, t2));
				far = MathF.Min(far, MathF.Max(t1, t2));
			}
			distance = near;
			// With the origin inside the box, near stays 0 and this reports a hit at distance 0,
			// whereas Unity's raycasts do not detect a collider that contains the ray's origin.
			return near <= far;
		}
	}

	public static class Physics
	{
		// The nearest active box collider on the layer mask; by default all but Ignore Raycast.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~4)
		{
			hitInfo = default;
			bool found = false;
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
				if ((layerMask & 1 << c.gameObject.layer) != 0 && c.Hit(origin, direction, out float d) && d <= maxDistance && (!found || d < hitInfo.distance))
				{
					hitInfo = new RaycastHit { distance = d, collider = c };
					found = true;
				}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Handle" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		/// <summary>
		/// Unity skips names that have no layer and ORs the bits; here an unknown name adds 1
		/// &lt;&lt; -1, which sets the sign bit, and a repeated name is added twice.
		/// </summary>
		public static LayerMask GetMask(params string[] layers) => new LayerMask { value = layers.Sum(n => 1 << NameToLayer(n)) };
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture2D mainTexture;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; colors = new Dictionary<string, Color>(source.colors); }
		public void SetColor(string name, Color value) => colors[name] = value;
		public Color GetColor(string name) => colors.GetValueOrDefault(name);
		public override string ToString() => $"Material {color}";
	}

	public class Renderer : Component
	{
		Material shared = new Material(), own;

		// As in Unity, the first use of material gives this renderer its own copy.
		public Material material => own ??= new Material(shared);
		internal override void OnCloned()
		{
			shared = own ?? shared;
			own = null;
		}

		public Bounds bounds
		{
			get
			{
				Vector3[] v = GetComponent<MeshFilter>()?.mesh.vertices ?? new[] { Vector3.zero };
				var b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
				foreach (Vector3 p in v) b.Encapsulate(transform.TransformPoint(p));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public static class Shader
	{
		public static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
		public static void SetGlobalFloat(string name, float value) => globals[name] = value;
	}

	public enum TextureFormat { RGB24, RGBA32 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Object
	{
		public int width, height;
		public TextureWrapMode wrapMode;
		byte[] rgba;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			rgba = new byte[width * height * 4];
		}

		public bool LoadImage(byte[] data)
		{
			try
			{
				var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				(width, height, rgba) = (image.Width, image.Height, image.Data);
				return true;
			}
			catch (Exception) { return false; }
		}

		// Nothing is drawn: what the render target holds is blank, as a new texture is.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public byte[] EncodeToPNG()
		{
			var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}
	}

	public class RenderTexture : Object
	{
		public static RenderTexture active;
		/// <summary>
		/// Width, height and depth are ignored in this stub; in Unity they set the texture's size
		/// and depth-buffer bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		/// <summary>
		/// The pivot is dropped here, while Unity stores it on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	// Loads file:// addresses at once.
	public class WWW
	{
		public Texture2D texture { get; }
		public WWW(string url)
		{
			var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			string path = new Uri(url).LocalPath;
			if (File.Exists(path) && tex.LoadImage(File.ReadAllBytes(path))) texture = tex;
		}
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public enum KeyCode { LeftControl }

	public struct Touch
	{
		public Vector2 position;
	}

	// Set by the host.
	public static class Input
	{
		public static float scrollWheel;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollWheel : 0;
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
		public Vector2 delta;
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile
	{
		public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
	}

	public class DepthOfFieldModel
	{
		public struct Settings
		{
			public float focusDistance, aperture;
		}
		public bool enabled;
		public Settings settings;
	}
}
