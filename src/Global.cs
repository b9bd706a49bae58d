using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.PostProcessing;
using static System.FormattableString;

public class Global : MonoBehaviour
{
	public static Global inst;
	public Style style = new Style();  // Global colour per step
	public List<Module> modules = new List<Module>();
	public Bounds bounds;
	public PostProcessingProfile ppNonDraft;
	public Renderer floor;
	public GameObject articlesPanel;
	public Renderer envBackdrop;
	public LayerMask layerMaskLaser;
	public bool isArticles;
	public bool isEnvOn;
	public bool isEnvLoaded;

	public bool IsDraftMode { get; private set; }

	void Awake()
	{
		inst = this;
	}

	public void ToggleDraft()
	{
		IsDraftMode = !IsDraftMode;
	}

	public void ToggleArticles()
	{
		isArticles = !isArticles;
		articlesPanel.SetActive(isArticles);
	}

	// Switched on with no environment loaded, it opens the environment gallery to pick one
	public void ToggleEnv()
	{
		isEnvOn = !isEnvOn;
		envBackdrop.gameObject.SetActive(isEnvOn);
		if (isEnvOn && !isEnvLoaded) Gallery.inst.OpenGallery(true);
	}

	public void LoadEnv(Texture2D tex)
	{
		if (isEnvLoaded) Destroy(envBackdrop.material.mainTexture);
		envBackdrop.material.mainTexture = tex;
		isEnvLoaded = true;
	}

	// The model changed: the bounds are worked out again from the modules
	public void OnChanged()
	{
		if (modules.Count == 0) return;
		bounds = modules[0].body.bounds;
		foreach (Module m in modules) bounds.Encapsulate(m.body.bounds);
	}

	// Palette colour of a style at a step; -1 follows the global colour
	public Color StepColor(Style s, int step)
	{
		int c = s.colors[step] >= 0 ? s.colors[step] : style.colors[step];
		return c >= 0 ? UI.inst.palette[c] : Color.white;
	}

	// The current step's colour; while playing, blended from the previous step's over the current step's fade
	public Color AnimColor(Style s)
	{
		Anim anim = Anim.inst;
		if (anim.CurStep < 0) return Color.white;
		Color cur = StepColor(s, anim.CurStep);
		if (!anim.IsPlaying) return cur;
		float fade = anim.steps[anim.CurStep].fade;
		return Color.Lerp(StepColor(s, anim.PrevStep), cur, anim.time >= fade ? 1 : anim.time / fade);
	}

	public void UpdateFloorColor()
	{
		floor.material.color = AnimColor(style);
	}

	public void DoSaveToFile(string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		Save.inst.SaveToFile(path);
	}

	public IEnumerator crSaveScreenshot(string path)
	{
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		File.WriteAllBytes(path, tex.EncodeToPNG());
	}

	// Renders the camera at width x height, off screen
	public IEnumerator crTakePhoto(string path, int width, int height)
	{
		yield return new WaitForEndOfFrame();
		Camera cam = Camera.main;
		RenderTexture rt = new RenderTexture(width, height, 24);
		cam.targetTexture = rt;
		cam.Render();
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		cam.targetTexture = null;
		RenderTexture.active = null;
		File.WriteAllBytes(path, tex.EncodeToPNG());
	}

	// Every module's mesh in world space, as Wavefront OBJ; a module a frame
	public IEnumerator crExportOBJ(string path)
	{
		StringBuilder obj = new StringBuilder();
		int first = 1;
		foreach (Module m in modules)
		{
			Mesh mesh = m.body.GetComponent<MeshFilter>().mesh;
			foreach (Vector3 v in mesh.vertices)
			{
				Vector3 w = m.body.transform.TransformPoint(v);
				obj.AppendLine(Invariant($"v {w.x} {w.y} {w.z}"));
			}
			int[] t = mesh.triangles;
			for (int i = 0; i < t.Length; i += 3)
				obj.AppendLine($"f {t[i] + first} {t[i + 1] + first} {t[i + 2] + first}");
			first += mesh.vertices.Length;
			yield return null;
		}
		File.WriteAllText(path, obj.ToString());
	}
}
