// The host: plays the Unity player's part. It builds the objects that the scene would hold, wires the buttons as the
// scene would, runs the player loop and feeds the user's input, one event a line from standard input (README.md).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scene
{
	/// <summary>
	/// Builds the scene, with the VR parts only when one argument is exactly --vr, then passes each
	/// line of standard input to Run until the input ends.
	/// </summary>
	public static void Main(string[] args)
	{
		Build(args.Contains("--vr"), Directory.GetCurrentDirectory());
		for (string line; (line = Console.ReadLine()) != null;) Run(line);
	}

	// The application's data folder is two folders down from root, so the gallery is root/Gallery.
	public static void Build(bool vr, string root)
	{
		// Show's printed values, and any formatting or conversion that names no culture, such as
		// Call's Convert.ChangeType, then use a dot for decimals whatever the machine's settings.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		Application.dataPath = Path.Combine(root, "Player", "Data");
		foreach (string folder in new[] { Application.dataPath, Path.Combine(root, "Gallery"), Path.Combine(root, "Environments") })
			Directory.CreateDirectory(folder);
		// Templates live under this inactive parent, so their behaviours do not wake, get no Start
		// or Update, and are missed by Click and Show. Instantiate brings out active copies, which
		// do wake.
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);

		// Add makes the object active at the root, so its Awake runs at once and the static inst
		// is set before the wiring below uses it.
		Global global = Add<Global>("Global");
		global.ppNonDraft = new PostProcessingProfile();
		global.ppNonDraft.depthOfField.enabled = true;
		global.layerMaskLaser = LayerMask.GetMask("UI", "Handle");
		// The floor's top sits at y -0.5, where the unit module cubes centred at y 0 rest. Its
		// centre (0.5, 0.5) lies under the middle of the 2 by 2 module grid.
		global.floor = Cube("Floor", new Vector3(0.5f, -0.55f, 0.5f), new Vector3(10, 0.1f, 10)).GetComponent<Renderer>();
		global.articlesPanel = new GameObject("Articles Panel", typeof(RectTransform));
		global.articlesPanel.SetActive(false);
		global.envBackdrop = new GameObject("Environment", typeof(MeshRenderer)).GetComponent<Renderer>();
		global.envBackdrop.gameObject.SetActive(false);
		Add<Select>("Select");
		Add<TouchControl>("TouchControl");
		Add<Sphere>("Sphere");
		Add<VRControl>("VRControl").isVR = vr;

		UI ui = Add<UI>("UI");
		if (vr)
		{
			// The curved VR canvas, a panel that the laser hits on the UI layer
			ui.gameObject.AddComponent<CurvedUI.CurvedUISettings>();
			ui.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.01f);
			ui.gameObject.layer = LayerMask.NameToLayer("UI");
			ui.transform.position = new Vector3(2, 1, 0);
		}
		Transform canvas = ui.transform;
		Ui<GameView>("GameView", canvas, typeof(Image));
		// Styles store indexes into this array, so 0 is white, 1 red, 2 green, 3 blue, 4 yellow
		// and 5 black.
		ui.palette = new[] { Color.white, new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), Color.black };
		// OnPaletteColor recovers the colour from the clicked button's position in colorButtons,
		// so this array must stay in palette order.
		ui.colorButtons = ui.palette.Select((c, i) => Button("Color" + i, canvas, "", ui.OnPaletteColor)).ToArray();
		for (int i = 0; i < ui.palette.Length; ++i) ui.colorButtons[i].colors = new StateColour { normal = ui.palette[i], selected = ui.palette[i] };
		ui.animStepButtonParent = ui.animScrollContent = Ui<RectTransform>("Steps", canvas);
		ui.animAdd = Button("Add", ui.animStepButtonParent, "+", b => Anim.inst.AddStep());
		ui.animPlay = Button("Play", canvas, "Play", b => Anim.inst.TogglePlay()).gameObject.AddComponent<PlayButton>();
		ui.animFadeTime = Ui<Text>("FadeTime", canvas);
		ui.animHoldTime = Ui<Text>("HoldTime", canvas);
		ui.animFadeMinus = Button("FadeMinus", canvas, "-", b => Anim.inst.OnFadeMinus());
		ui.animFadePlus = Button("FadePlus", canvas, "+", b => Anim.inst.OnFadePlus());
		ui.animHoldMinus = Button("HoldMinus", canvas, "-", b => Anim.inst.OnHoldMinus());
		ui.animHoldPlus = Button("HoldPlus", canvas, "+", b => Anim.inst.OnHoldPlus());
		ui.bDraftMode = Button("Draft", canvas, "Draft", b => Global.inst.ToggleDraft(), true);
		ui.bArticles = Button("Articles", canvas, "Articles", b => Global.inst.ToggleArticles(), true);
		ui.galBackground = Ui<Image>("Gallery", canvas);
		ui.galRootObject = ui.galBackground.gameObject;
		ui.galRootObject.SetActive(false);
		ui.galLoadingText = Ui<Text>("Loading", ui.galRootObject.transform);
		ui.galLoadingText.text = "Loading...";
		ui.galScrollBar = Ui<RectTransform>("Scrollbar", ui.galRootObject.transform);
		ui.galContent = Ui<RectTransform>("Content", ui.galRootObject.transform);
		ui.uiVR = Ui<UIVR>("UIVR", canvas);
		ui.uiVR.blackness = Ui<Image>("Blackness", ui.uiVR.transform);
		ui.uiVR.blackness.gameObject.SetActive(false);

		VRKeyboard keyboard = Ui<VRKeyboard>("Keyboard", canvas, typeof(CanvasGroup));
		keyboard.title = Ui<Text>("Title", keyboard.transform);
		keyboard.name = Ui<Text>("Name", keyboard.transform);
		// Enumerable.Range('A', 26) gives the codes 65 to 90. Each key is named and labelled with
		// its letter, so click A reaches it either way.
		keyboard.keys = Enumerable.Range('A', 26).Select(c => Button(((char)c).ToString(), keyboard.transform, ((char)c).ToString(), keyboard.OnKey)).ToArray();
		Button("Capslock", keyboard.transform, "Caps", keyboard.OnKey, true);
		Button("Backspace", keyboard.transform, "<-", keyboard.OnKey);
		Button("Spacebar", keyboard.transform, " ", keyboard.OnKey);
		keyboard.bSubmit = Button("Submit", keyboard.transform, "Submit", b => keyboard.OnSubmit());

		Anim anim = Add<Anim>("Anim");
		anim.holdTime = 1;
		// StepButton's Awake hooks listeners onto button and remove, which are only set on the
		// next lines. Under the inactive Prefabs parent, Awake waits and runs instead on each
		// instantiated copy, whose fields then point at the copy's own children.
		StepButton step = Ui<StepButton>("StepButton", prefabs);
		step.colorImage = Ui<Image>("Color", step.transform);
		step.button = Button("Step", step.transform, "1", null);
		step.remove = Button("Remove", step.transform, "x", null);
		anim.stepButtonPrefab = step.gameObject;

		Gallery gallery = Add<Gallery>("Gallery Control");
		// The listener uses the button that the click passes in rather than a captured one, so it
		// receives whichever button was clicked, not the template.
		gallery.buttonPrefab = Button("GalleryButton", prefabs, "", b => Gallery.inst.OpenGalleryFile(b)).gameObject;
		gallery.buttonPrefab.GetComponent<CanvasGroup>().alpha = 0;
		gallery.noPicSprite = Sprite.Create(new Texture2D(2, 2, TextureFormat.RGB24, false), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));

		Save save = Add<Save>("Save");
		save.modulePrefab = Cube("Module", Vector3.zero, Vector3.one, prefabs);
		save.modulePrefab.AddComponent<Module>().body = save.modulePrefab.GetComponent<Renderer>();
		// Four modules at x = i % 2 and z = i / 2 (integer division): (0,0,0), (1,0,0), (0,0,1)
		// and (1,0,1).
		for (int i = 0; i < 4; ++i)
		{
			Module m = Object.Instantiate(save.modulePrefab).GetComponent<Module>();
			m.transform.position = new Vector3(i % 2, 0, i / 2);
			global.modules.Add(m);
		}
		global.OnChanged();

		Camera camera = new GameObject("Main Camera", typeof(Camera), typeof(CamControl), typeof(MatrixBlender)).GetComponent<Camera>();
		CamControl camControl = camera.GetComponent<CamControl>();
		camControl.panSpeed = camControl.panSpeedDraft = 0.001f;
		camControl.ResetCamera();

		if (vr)
		{
			Laser laser = Add<Laser>("Laser");
			laser.transform.position = new Vector3(0, 1, -3);
			laser.line = new GameObject("Beam", typeof(LineRenderer)).GetComponent<LineRenderer>();
			laser.line.transform.SetParent(laser.transform, false);
			VRControl.inst.laser = laser;
			GameObject handle = Cube("Handle", new Vector3(0, 1, 0), Vector3.one * 0.2f);
			handle.layer = LayerMask.NameToLayer("Handle");
			handle.AddComponent<DragHandle>();
		}
		Frame();
	}

	static GameObject Cube(string name, Vector3 position, Vector3 scale, Transform parent = null)
	{
		GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		cube.name = name;
		cube.transform.SetParent(parent);
		cube.transform.localPosition = position;
		cube.transform.localScale = scale;
		return cube;
	}

	/// <summary>
	/// The listed types come first and T last, after the Transform. The object is made active at
	/// the root, so Awake runs before the caller assigns any fields.
	/// </summary>
	static T Add<T>(string name, params Type[] types) where T : Component => new GameObject(name, types.Append(typeof(T)).ToArray()).GetComponent<T>();

	// Made under its parent before the component wakes, as a scene's object would be
	static T Ui<T>(string name, Transform parent, params Type[] types) where T : Component, new()
	{
		GameObject g = new GameObject(name, types.Append(typeof(RectTransform)).ToArray());
		g.transform.SetParent(parent, false);
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	// A button as the scene holds them: its image, a greyed copy over it and a label
	static ButtonWithText Button(string name, Transform parent, string label, UnityAction<ButtonWithText> onClick, bool toggle = false)
	{
		ButtonWithText b = Ui<ButtonWithText>(name, parent, typeof(Image), typeof(CanvasGroup));
		b.image = b.GetComponent<Image>();
		b.imageDesat = Ui<Image>("Desat", b.transform);
		b.imageDesat.gameObject.SetActive(false);
		b.text = Ui<Text>("Label", b.transform);
		b.text.text = label;
		b.isToggle = toggle;
		b.colors = new StateColour { normal = Color.white, selected = Color.gray };
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	public static void Frame() => Engine.Frame(1f / 60);

	/// <summary>
	/// Each line is a command word and its arguments. A handled command is followed by one frame,
	/// after which a drag ends and the scroll is reset. Empty lines, show, unknown commands and a
	/// failed click or call run no frame.
	/// </summary>
	public static void Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = string.Join(" ", w.Skip(1));
		try
		{
			switch (w.FirstOrDefault())
			{
				case null: return;
				case "click": if (!Click(rest)) return; break;
				case "drag":
					GameView.inst.OnBeginDrag();
					// drag DX DY moves once by (DX, DY) and ends after the frame. A last word
					// middle picks the middle button; otherwise it is 0, the left one.
					GameView.inst.OnDrag(new PointerEventData { delta = new Vector2(Number(w[1]), Number(w[2])), button = rest.EndsWith("middle") ? PointerEventData.InputButton.Middle : 0 });
					break;
				case "scroll": Input.scrollWheel = Number(w[1]); break;
				case "touch":
					// touch X1 Y1 X2 Y2 sets two fingers that stay down over later lines, and
					// fewer numbers lifts them. TouchControl only records on the first frame, so
					// touch 0 0 100 0 then touch 0 0 200 0 spreads 100 to 200 while the centre
					// moves 50, which zooms by -0.5 * 100 / 100 = -0.5.
					Input.touches = w.Length < 5 ? new Touch[0] : new[] { new Touch { position = new Vector2(Number(w[1]), Number(w[2])) }, new Touch { position = new Vector2(Number(w[3]), Number(w[4])) } };
					break;
				case "aim":
					Transform laser = VRControl.inst.laser.transform;
					Vector3 d = new Vector3(Number(w[1]), Number(w[2]), Number(w[3])) - laser.position;
					// aim X Y Z turns the laser to look at that world point: yaw is atan2(dx, dz)
					// and pitch is negated, since a positive x rotation tilts down. From (0, 1,
					// -3), aim 0 2 -2 gives d = (0, 1, 1), so pitch is -45 and the laser points 45
					// degrees up.
					laser.rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
					break;
				case "trigger": OVRInput.trigger = Number(w[1]); break;
				case "call": if (!Call(w[1], w.Skip(2).ToArray())) return; break;
				case "wait":
					// wait S runs round(S * 60) frames in all, with the loop leaving the last one
					// to the frame below. So wait 0.5 gives 29 + 1 = 30 frames, and wait 0 still
					// gives one.
					for (int i = Mathf.RoundToInt(Number(w[1]) * 60); i > 1; --i) Frame();
					break;
				case "show": Show(rest); return;
				default: Console.WriteLine("unknown command: " + w[0]); return;
			}
			Frame();
			if (w[0] == "drag") GameView.inst.OnEndDrag();
			Input.scrollWheel = 0;
		}
		catch (Exception e)
		{
			// A method run through reflection throws wrapped in TargetInvocationException, so its
			// inner exception is printed. A missing argument or a bad number also lands here and
			// skips the frame.
			Console.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
		}
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// A click on the active button with that object name or label
	static bool Click(string name)
	{
		// The earliest created active button whose name or label matches wins. Labels repeat (+ on
		// Add, FadePlus and HoldPlus; - on FadeMinus and HoldMinus), so use the object name for
		// those. A bare click matches the first colour button, whose label is empty.
		ButtonWithText b = Object.FindObjectsOfType<ButtonWithText>().FirstOrDefault(x => x.name == name || x.text.text == name);
		if (b == null) Console.WriteLine("no such button: " + name);
		b?.OnPointerClick(new PointerEventData());
		return b != null;
	}

	// What a menu or an event trigger of the scene would call: TYPE.METHOD ARGS
	static bool Call(string target, string[] args)
	{
		string[] parts = target.Split('.');
		// Inactive behaviours count too. GetMethod without binding flags finds public methods
		// only, and it throws AmbiguousMatchException for an overloaded name, which Run prints.
		MonoBehaviour c = Object.FindObjectsOfType<MonoBehaviour>(true).FirstOrDefault(m => m.GetType().Name == parts[0]);
		MethodInfo method = c?.GetType().GetMethod(parts[1]);
		if (method == null) Console.WriteLine("no such method: " + target);
		// Each argument is converted to its parameter's type, and enums are parsed by member name:
		// call Global.crTakePhoto out.png 640 480 passes a string and two ints. Too few arguments
		// throw, and extras are ignored.
		object[] values = method?.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType)).ToArray();
		// An IEnumerator result is started as a coroutine on the same behaviour and runs to its
		// first yield at once. crTakePhoto, for one, then finishes at the end of the frame that
		// follows.
		if (method?.Invoke(c, values) is IEnumerator routine) c.StartCoroutine(routine);
		return method != null;
	}

	// The public fields and properties of the object's components
	static void Show(string name)
	{
		GameObject g = GameObject.Find(name);
		if (g == null) { Console.WriteLine("no such object: " + name); return; }
		foreach (Component c in g.GetComponents<Component>())
		{
			Console.WriteLine(c.GetType().Name);
			foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				// Members declared on Behaviour or its bases, such as enabled, gameObject and
				// name, are skipped. Methods, events and indexed properties are skipped below.
				if (m.DeclaringType.IsAssignableFrom(typeof(Behaviour))) continue;
				object v;
				if (m is FieldInfo f) v = f.GetValue(c);
				else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) v = p.GetValue(c);
				else continue;
				Console.WriteLine($"  {m.Name} = {(v is IEnumerable e && v is not string ? "[" + string.Join(", ", e.Cast<object>()) + "]" : v)}");
			}
		}
	}
}
