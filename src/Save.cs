using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using static System.FormattableString;

// The model file is plain text, a line each:
//   step FADE HOLD GLOBALCOLOR
//   module X Y Z COLOR... (a colour per step)
public class Save : MonoBehaviour
{
	public static Save inst;
	public GameObject modulePrefab;
	public List<Vector2> steps = new List<Vector2>();  // Fade and hold of each loaded step

	void Awake()
	{
		inst = this;
	}

	public void SaveToFile(string path)
	{
		StringBuilder file = new StringBuilder();
		List<StepButton> animSteps = Anim.inst.steps;
		for (int i = 0; i < animSteps.Count; ++i)
			file.AppendLine(Invariant($"step {animSteps[i].fade} {animSteps[i].hold} {Global.inst.style.colors[i]}"));
		foreach (Module m in Global.inst.modules)
		{
			Vector3 p = m.transform.position;
			file.Append(Invariant($"module {p.x} {p.y} {p.z}"));
			for (int i = 0; i < animSteps.Count; ++i) file.Append(" " + m.style.colors[i]);
			file.AppendLine();
		}
		File.WriteAllText(path, file.ToString());
	}

	public void LoadFromFile(string path)
	{
		string[] lines = File.ReadAllLines(path);
		foreach (Module m in Global.inst.modules) Destroy(m.gameObject);
		Global.inst.modules.Clear();
		steps.Clear();
		int[] colors = Global.inst.style.colors;
		for (int i = 0; i < colors.Length; ++i) colors[i] = -1;

		foreach (string line in lines)
		{
			string[] w = line.Split(' ');
			if (w[0] == "step")
			{
				colors[steps.Count] = int.Parse(w[3]);
				steps.Add(new Vector2(Number(w[1]), Number(w[2])));
			}
			else if (w[0] == "module")
			{
				Module m = Instantiate(modulePrefab).GetComponent<Module>();
				m.transform.position = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
				for (int i = 4; i < w.Length; ++i) m.style.colors[i - 4] = int.Parse(w[i]);
				Global.inst.modules.Add(m);
			}
		}

		Global.inst.OnChanged();
		Anim.inst.RefreshState();
	}

	static float Number(string s)
	{
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	// Rebuilds the step buttons from the loaded steps and selects the first, as a click on it would
	public void ApplyCurrentAnimSteps()
	{
		Anim.inst.Clear();
		foreach (Vector2 s in steps)
		{
			Anim.inst.AddStep(false);
			StepButton b = Anim.inst.steps[Anim.inst.steps.Count - 1];
			b.fade = s.x;
			b.hold = s.y;
		}
		if (steps.Count > 0) Anim.inst.CurStep = 0;
	}
}
