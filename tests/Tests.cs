/*
 * Drives the example end to end. Each xunit test builds a scene with Scene.Build in its own
 * temporary folder, then feeds it text commands through Run (click, wait, drag, scroll, touch,
 * aim, trigger, call) and checks fields of the scene's objects afterward. Run points Console
 * output at a buffer while the commands run and restores it in a finally block, and it returns
 * what the scene printed. Parallel runs are switched off for the assembly because the tests share
 * static state such as Screen.width, Input and the inst fields. Dispose deletes the folder and
 * everything the scene wrote under it.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds a fresh scene through the example, in a folder of its own, and acts as a user would.
public class Tests : IDisposable
{
	/// <summary>
	/// xunit makes a new instance for each test, so every test gets a fresh folder.
	/// </summary>
	readonly string root = Directory.CreateTempSubdirectory().FullName;

	public void Dispose() => Directory.Delete(root, true);

	/// <summary>
	/// If a line throws, the later lines are skipped and the exception reaches the test after the
	/// console has been restored.
	/// </summary>
	static string Run(params string[] lines)
	{
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { foreach (string line in lines) Scene.Run(line); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Times(3, "click Add") gives three copies of that command, for repeated clicks.
	/// </summary>
	static string[] Times(int n, string line) => Enumerable.Repeat(line, n).ToArray();

	[Fact]
	public void StartRunsCommandsAndGoesOnAfterAnUnknownName()
	{
		Scene.Build(false, root);
		string shown = Run("click Add", "click Add", "show Anim");
		Assert.Contains("steps = [StepButton(Clone), StepButton(Clone)]", shown);
		Assert.Contains("CurStep = 1", shown);
		// The output must name the unknown button, and the Add after it must still run, taking the
		// two steps from before to three.
		Assert.Contains("no such button: Nothing", Run("click Nothing", "click Add"));
		Assert.Equal(3, Anim.inst.steps.Count);
	}

	[Fact]
	public void StepsPlayThroughTheirColoursAndRemovingOneKeepsTheOthersInOrder()
	{
		Scene.Build(false, root);
		Run("click Add", "click Add", "click Add", "click 2", "click Color2", "click 3", "click Color3", "click 2");
		// Twenty clicks push the fade to its lowest value; the assert expects 0.25 with the minus
		// button disabled.
		Run(Times(20, "click FadeMinus"));
		Assert.Equal(("0.25", false), (UI.inst.animFadeTime.text, UI.inst.animFadeMinus.isInteractable));
		Run("click Play", "wait 2");
		Assert.Equal(2, Anim.inst.CurStep);
		Color floor = Global.inst.floor.material.color;  // Mid-fade from green to blue
		Assert.Equal((0.5f, 0.5f), (floor.g, floor.b), (a, b) => Math.Abs(a.Item1 - b.Item1) < 0.1f && Math.Abs(a.Item2 - b.Item2) < 0.1f);
		Assert.Equal(floor, Global.inst.modules[0].body.material.color);
		Run("wait 3.5");
		Assert.Equal(0, Anim.inst.CurStep);
		Run("click Play", "click 2", "click Remove");
		// Removing step 2 should shift colour 3 down a slot and leave -1 in the freed one.
		Assert.Equal(new[] { 1, 3, -1 }, Global.inst.style.colors.Take(3));
		Assert.Equal(new[] { "1", "2" }, Anim.inst.steps.Select(s => s.button.text.text));
		Run("click Remove", "click Remove");
		// With every step removed, the checks expect no current step, a white floor and a strip 70
		// wide.
		Assert.Equal((-1, Color.white, 70f), (Anim.inst.CurStep, Global.inst.floor.material.color, UI.inst.animScrollContent.sizeDelta.x));
	}

	[Fact]
	public void NewStepsCopyTheCurrentOnePlayNeedsTwoAndTheStripStopsAtAHundred()
	{
		Scene.Build(false, root);
		Run("click Add", "click Play", "click HoldPlus", "click Color4", "click Add");
		// Play with a single step should not start, and the second Add copies step 1 after
		// HoldPlus and Color4, giving hold 1.25 and colour 4.
		Assert.Equal((false, 1.25f, 4), (Anim.inst.IsPlaying, Anim.inst.steps[1].hold, Global.inst.style.colors[1]));
		Assert.True(UI.inst.colorButtons[4].isOn);
		// A hundred more Adds on top of two should still leave exactly 100 steps.
		Run(Times(100, "click Add"));
		Assert.Equal(100, Anim.inst.steps.Count);
	}

	[Fact]
	public void DragsScrollAndMenusMoveTheCamera()
	{
		Scene.Build(false, root);
		CamControl cam = CamControl.inst;
		Vector3 start = cam.transform.position;
		// A left drag orbits, a middle drag pans and scroll zooms; the wait lets the smoothed
		// values move.
		Run("drag 100 50", "drag 100 50 middle", "scroll 1", "wait 0.5");
		Assert.True(cam.angleX > -45 && cam.angleY < 5 && cam.distance > 8 && cam.offsetPos.magnitude > 0);
		Assert.NotEqual(start, cam.transform.position);
		float distance = cam.distance;
		// With the gallery open, scrolling should leave the distance unchanged.
		Run("call Gallery.OpenGallery false", "scroll 1", "wait 0.5");
		Assert.Equal(distance, cam.distance);

		Run("call CamControl.ResetCamera");
		Assert.Equal((-45f, 5f, 8f), (cam.angleX, cam.angleY, cam.distance));
		Run("call CamControl.LerpToOrtho 1", "wait 0.5");
		// The stub's perspective matrix has -1 in element 11 and its orthographic one has 0, so
		// halfway through the blend the value should lie strictly between them.
		Assert.InRange(cam.camera.projectionMatrix[11], -0.9f, -0.1f);
		Run("wait 0.6");
		// The orthographic size expected is 8 × tan 30°, about 4.62, the half-height that a
		// 60-degree view spans at distance 8.
		Assert.Equal((true, 8 * MathF.Tan(MathF.PI / 6)), (cam.camera.orthographic, cam.camera.orthographicSize));
		Run("call CamControl.LerpToPersp 1", "wait 1.1");
		Assert.Equal((false, 8f), (cam.camera.orthographic, cam.distance));

		UnityEngine.Object.Destroy(Sphere.inst.gameObject);
		// Once the sphere is gone, a reset should use the other defaults: angle 10, distance 3.3,
		// target at the origin.
		Run("wait 0.1", "call CamControl.ResetCamera");
		Assert.Equal((10f, 3.3f, Vector3.zero), (cam.angleY, cam.distance, cam.targetPos));
	}

	[Fact]
	public void TwoFingersZoomOrPanAndBlockOrbitingAndHovering()
	{
		Scene.Build(false, root);
		// The fingers move from 100 px apart to 180 px apart, a spread that should zoom in, stop
		// hovering and keep the drag from orbiting.
		Run("touch 100 100 200 100", "call GameView.OnMouseEnter", "touch 60 100 240 100", "drag 100 50");
		Assert.False(GameView.inst.isOver);
		Assert.True(TouchControl.inst.isZooming && CamControl.inst.distance < 8);
		// A bare touch lifts both fingers; moving both by (20, 10) keeps their gap, so this should
		// pan instead.
		Run("touch", "touch 100 100 200 100", "touch 120 110 220 110", "drag 100 50");
		Assert.True(TouchControl.inst.isPanning && CamControl.inst.offsetPos.magnitude > 0);
		Assert.Equal(-45f, CamControl.inst.angleX);
		Run("touch", "call GameView.OnMouseEnter");
		Assert.False(TouchControl.inst.isPanning || TouchControl.inst.isZooming);
		Assert.True(GameView.inst.isOver);
		Run("call GameView.SetActive false");
		Assert.False(GameView.inst.isOver || GameView.inst.GetComponent<UnityEngine.UI.Image>().enabled);
	}

	[Fact]
	public void FocusFollowsWhatTheScreenCentreHits()
	{
		Scene.Build(false, root);
		var dof = Global.inst.ppNonDraft.depthOfField;
		Assert.InRange(dof.settings.focusDistance, 5f, 8f);
		// A huge middle drag pans the view so that the centre ray should hit nothing, and the
		// focus distance is expected to be 1000.
		Run("drag 0 -20000 middle", "wait 0.5");
		Assert.Equal(1000f, dof.settings.focusDistance);
	}

	[Fact]
	public void BlendsEndOnTheirTargetMatrix()
	{
		Scene.Build(false, root);
		Camera camera = Camera.main;
		float from = camera.projectionMatrix[0];
		Matrix4x4 ortho = Matrix4x4.Ortho(-0.5f, 0.5f, -1, 1, 0.3f, 1000), persp = Matrix4x4.Perspective(40, 2, 1, 100);
		camera.GetComponent<MatrixBlender>().BlendToMatrix(ortho, 1);
		Run("wait 0.5");
		// The orthographic target has 2 / (0.5 - -0.5) = 2 in element 0, so halfway through it
		// should lie between the start value and 2.
		Assert.InRange(camera.projectionMatrix[0], from + 0.01f, 1.99f);
		Run("wait 0.6");
		// ToString compares the matrices to five decimals, so the blend must finish on the target
		// itself.
		Assert.Equal(ortho.ToString(), camera.projectionMatrix.ToString());
		CamControl.inst.BlendToMatrix(persp, 0.5f);
		Run("wait 0.6");
		Assert.Equal(persp.ToString(), camera.projectionMatrix.ToString());
	}

	[Fact]
	public void GalleryListsTheModelsAndOpensTheOneClicked()
	{
		Scene.Build(false, root);
		string gallery = Path.Combine(root, "Gallery");
		// The checks after click One expect these lines to give steps with fade and hold (2, 1)
		// and (1, 0.5), colours 2 and 3, and modules at x 0 and 4.
		File.WriteAllText(Path.Combine(gallery, "One.evocad"), "step 2 1 2\nstep 1 0.5 3\nmodule 0 0 0 -1 4\nmodule 4 0 0 1 -1\n");
		File.WriteAllText(Path.Combine(gallery, "Two.evocad"), "step 3 1 1\nmodule 0 1 0 -1\n");
		// Only Two gets a thumbnail, a blank 3 by 2 PNG; One should fall back to the no-picture
		// sprite.
		File.WriteAllBytes(Path.Combine(gallery, "Two.png"), new Texture2D(3, 2, TextureFormat.RGB24, false).EncodeToPNG());
		Run("click Articles", "click Draft", "call Gallery.OpenGallery false", "wait 1.5");
		Assert.False(Global.inst.isArticles || Global.inst.IsDraftMode || UI.inst.bArticles.isOn || UI.inst.bDraftMode.isOn);
		ButtonWithText[] buttons = Gallery.inst.buttons.OrderBy(b => b.text.text).ToArray();
		Assert.Equal(new[] { "One", "Two" }, buttons.Select(b => b.text.text));
		Assert.Same(Gallery.inst.noPicSprite, buttons[0].image.sprite);
		Texture2D thumb = buttons[1].image.sprite.texture;
		Assert.Equal(3, thumb.width);
		Assert.All(buttons, b => Assert.True(b.isInteractable && b.GetComponent<CanvasGroup>().alpha == 1));

		Run("click One", "wait 1");
		// The == null test expects the thumbnail texture to be destroyed once the model has opened
		// and the gallery has closed.
		Assert.False(Gallery.inst.isOpen() || thumb != null);
		Assert.Equal(new[] { 0f, 4f }, Global.inst.modules.Select(m => m.transform.position.x));
		Assert.Equal(new[] { (2f, 1f), (1f, 0.5f) }, Anim.inst.steps.Select(s => (s.fade, s.hold)));
		// A bounds centre at x 2 is the midpoint of the modules at x 0 and 4.
		Assert.Equal((2, 3, 2f), (Global.inst.style.colors[0], Global.inst.style.colors[1], Global.inst.bounds.center.x));
		Assert.Equal(UI.inst.palette[1], Global.inst.modules[1].body.material.color);
	}

	[Fact]
	public void EnvironmentGalleryLoadsThePickAndAClosedOneSwitchesOff()
	{
		Scene.Build(false, root);
		File.WriteAllBytes(Path.Combine(root, "Environments", "Sky.png"), new Texture2D(4, 2, TextureFormat.RGB24, false).EncodeToPNG());
		Run("call Global.ToggleEnv", "wait 1", "call Gallery.CloseGallery", "wait 1");
		Assert.False(Global.inst.isEnvOn || Gallery.inst.isOpen());
		Run("call Global.ToggleEnv", "wait 1", "click Sky", "wait 1");
		Assert.True(Global.inst.isEnvOn && Global.inst.isEnvLoaded);
		Texture2D sky = Global.inst.envBackdrop.material.mainTexture;
		Assert.Equal(4, sky.width);
		Run("call Gallery.OpenGallery true", "wait 1", "click Sky", "wait 1");
		Assert.True(sky == null && Global.inst.envBackdrop.material.mainTexture != null);
	}

	[Fact]
	public void KeyboardTypesANameKeyByKey()
	{
		Scene.Build(false, root);
		VRKeyboard keyboard = VRKeyboard.inst;
		Run("call VRKeyboard.OpenKeyboard export", "wait 0.6");
		Assert.Equal(("Export model", "Model.obj", 1f), (keyboard.title.text, keyboard.name.text, keyboard.GetComponent<CanvasGroup>().alpha));
		// Six backspaces on "Model.obj" remove the five letters, and the sixth finds nothing left,
		// so ".obj" stays and Submit is disabled.
		Run(Times(6, "click Backspace"));
		Assert.Equal((".obj", false), (keyboard.name.text, keyboard.bSubmit.isInteractable));
		// Capslock is toggled on for A and off again, so B is typed in lower case.
		Run("click Capslock", "click A", "click Capslock", "click B", "click Spacebar", "click C");
		Assert.Equal(("Ab c.obj", true), (keyboard.name.text, keyboard.bSubmit.isInteractable));
		Run(Times(40, "click D"));
		// Forty more letters should stop at 30 characters.
		Assert.Equal(30, keyboard.curName.Length);
	}

	[Fact]
	public void SubmitSavesTheModelScreenshotPhotoAndExport()
	{
		Scene.Build(false, root);
		(Screen.width, Screen.height) = (600, 60);
		Run("click Add", "click Color4", "click Add", "click HoldPlus", "click Color2");
		foreach (string mode in new[] { "save", "screenshot", "photo", "export" })
			Run(Times(10, "click Backspace").Prepend("call VRKeyboard.OpenKeyboard " + mode).Append("click " + mode[0]).Append("click Submit").Append("wait 0.6").ToArray());
		Assert.False(VRKeyboard.inst.gameObject.activeSelf);
		foreach (var (file, size) in new[] { ("s.png", (600, 60)), ("p.png", (6000, 600)) })
		{
			byte[] png = File.ReadAllBytes(Path.Combine(root, "Player", file));
			// A PNG stores its width and height big-endian at bytes 16 and 20, inside the IHDR
			// chunk.
			Assert.Equal(size, (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))));
		}

		string[] obj = File.ReadAllLines(Path.Combine(root, "Player", "e.obj"));
		float[][] v = obj.Where(l => l[0] == 'v').Select(l => l.Split(' ').Skip(1).Select(float.Parse).ToArray()).ToArray();
		// OBJ face indices count from 1, so 32 vertices give a highest index of 32.
		Assert.Equal((32, 48, 32), (v.Length, obj.Count(l => l[0] == 'f'), obj.Where(l => l[0] == 'f').Max(l => l.Split(' ').Skip(1).Max(int.Parse))));
		Assert.Equal((-0.5f, 1.5f, 1.5f), (v.Min(p => p[0]), v.Max(p => p[0]), v.Max(p => p[2])));

		Run("click Add", "call Gallery.OpenGallery false", "wait 1", "click s", "wait 1");
		// Loading s replaces the step added just before, restoring the two saved steps and their
		// colours.
		Assert.Equal(new[] { (4f, 1f), (4f, 1.25f) }, Anim.inst.steps.Select(s => (s.fade, s.hold)));
		Assert.Equal(new[] { 4, 2, -1 }, Global.inst.style.colors.Take(3));
	}

	[Fact]
	public void LaserMeasuresItsBeamAndDragsTheHandleWhileTheTriggerIsHeld()
	{
		Scene.Build(true, root);
		DragHandle handle = GameObject.Find("Handle").GetComponent<DragHandle>();
		Laser laser = VRControl.inst.laser;
		Run("aim 0 5 0");
		// The beam's z scale is expected to be its length divided by 0.27777: 10 when nothing is
		// hit and 2.9 when the handle is hit.
		Assert.Equal(10 / 0.27777f, laser.line.transform.localScale.z, 2);
		Run("aim 2 1 0");
		Assert.True(laser.isOverUI);
		Run("aim 0 1 0");
		Assert.True(handle.isOver);
		Assert.Equal(2.9f / 0.27777f, laser.line.transform.localScale.z, 2);

		// Holding the trigger while aimed at the handle should start a drag, lock the view and
		// keep the mouse drag from orbiting.
		Run("trigger 1", "aim 0 2 0", "drag 100 50", "wait 0.2");
		Assert.True(handle.isDragging && Select.inst.viewDragLocked);
		Assert.Equal(-45f, CamControl.inst.angleX);
		Vector3 offset = handle.transform.position - laser.transform.position;
		// The handle should stay 3 units along the laser's forward axis, compared to two decimals
		// through ToString.
		Assert.Equal((laser.transform.forward * 3).ToString(), offset.ToString());
		Run("trigger 0", "aim 0 5 0");
		Assert.False(handle.isDragging || Select.inst.viewDragLocked || handle.isOver);
		Run("click Draft", "wait 0.5");
		// In draft mode the laser's tint is expected to have red 0.
		Assert.Equal(0f, laser.line.material.GetColor("_TintColor").r);
	}
}
