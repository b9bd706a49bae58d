/*
 * Shows an in-VR keyboard for naming a saved model, screenshot, photo or export. OpenKeyboard
 * chooses the title, extension and default name per mode and fades in the panel and a backdrop.
 * Key presses edit curName through SetName, and OnSubmit builds the path, starts the matching
 * Global routine and closes. Tweens target this gameObject, so a Kill stops any fade still in
 * progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VRKeyboard : MonoBehaviour
{
	public static VRKeyboard inst;

	public bool isOpen = true;
	public Text title;
	public Text name;
	public ButtonWithText[] keys;
	public ButtonWithText bSubmit;

	public VRKeyboardMode mode = VRKeyboardMode.save;

	public string curName;
	public string ext;

	CanvasGroup canvasGroup;
	public bool isCaps;

	void Awake()
	{
		inst = this;
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Start()
	{
		SetCaps(false);
		// isOpen starts true, so the guard passes and the panel fades out and deactivates at
		// startup.
		CloseKeyboard();
	}

	public void OpenKeyboard(VRKeyboardMode _mode)
	{
		mode = _mode;

		switch (mode)
		{
			case VRKeyboardMode.save:	title.text = "Save model";		ext = "evocad";		SetName("New Model");	break;
			case VRKeyboardMode.screenshot:	title.text = "Save screenshot";	ext = "png";		SetName("Screenshot");	break;
			case VRKeyboardMode.photo:	title.text = "Save photo HQ";	ext = "png";		SetName("Photo");	break;
			case VRKeyboardMode.export:	title.text = "Export model";	ext = "obj";		SetName("Model");	break;
		}

		gameObject.SetActive(true);

		// Stops a pending close, whose OnComplete would otherwise deactivate the reopened panel.
		DOTween.Kill(gameObject);
		canvasGroup.alpha = 0f;
		// The panel fades in after the backdrop, following a 0.25 s delay.
		DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1f, 0.25f).SetTarget(gameObject).SetEase(Ease.OutCubic).SetDelay(0.25f);
		UI.inst.uiVR.blackness.gameObject.SetActive(true);
		var col = Global.inst.IsDraftMode ? Color.white : Color.black;
		UI.inst.uiVR.blackness.color = new Color( col.r, col.g, col.b, 0f );
		DOTween.To(() => UI.inst.uiVR.blackness.color, x => UI.inst.uiVR.blackness.color = x, col, 0.25f).SetTarget(gameObject).SetEase(Ease.OutCubic);

		isOpen = true;
	}

	public void SetName(string value)
	{
		curName = value;
		// Enforced on every edit, so a character typed after 30 is cut off again.
		if(curName.Length > 30)
			curName = curName.Substring(0, 30);

		name.text = curName + "." + ext;
		// An empty name disables submit.
		bSubmit.SetInteractable(curName.Length > 0);
	}

	public void CloseKeyboard()
	{
		if (!isOpen)
			return;

		DOTween.Kill(gameObject);
		DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0f, 0.25f).SetTarget(gameObject).SetEase(Ease.InCubic).OnComplete(() => gameObject.SetActive(false));
		// Reverses the open order: the panel fades first, the backdrop after 0.25 s, and each
		// deactivates when its fade completes.
		DOTween.To(() => UI.inst.uiVR.blackness.color, x => UI.inst.uiVR.blackness.color = x, new Color(UI.inst.uiVR.blackness.color.r, UI.inst.uiVR.blackness.color.g, UI.inst.uiVR.blackness.color.b, 0f), 0.25f).SetTarget(gameObject).SetEase(Ease.InCubic).SetDelay(0.25f).OnComplete(() => UI.inst.uiVR.blackness.gameObject.SetActive(false));

		isOpen = false;
	}

	public void OnKey(ButtonWithText button)
	{
		// Special keys are matched by name. Any other key appends its label, whose case SetCaps
		// has set.
		if (button.name == "Capslock")
		{
			SetCaps(button.isOn);
		}
		else if (button.name == "Backspace")
		{
			if (curName.Length > 0)
			{
				SetName(curName.Substring(0, curName.Length - 1));
			}
		}
		else if (button.name == "Spacebar")
		{
			SetName(curName + " ");
		}
		else
		{
			SetName(curName + button.text.text); 
		}
	}

	public void OnSubmit()
	{
		switch (mode)
		{
			case VRKeyboardMode.save:
				// Models go to the gallery folder; the other modes write beside the data folder.
				string modelPath = Gallery.inst.galleryFolder + "/" + curName + "." + ext;
				Debug.Log("Saving to " + modelPath);
				Global.inst.DoSaveToFile(modelPath);
				CloseKeyboard();
				break;
			case VRKeyboardMode.screenshot:
				string screenshotPath = Application.dataPath + "/../" + curName + "." + ext;
				Debug.Log("Saving screen to " + screenshotPath);
				Global.inst.StartCoroutine(Global.inst.crSaveScreenshot(screenshotPath));
				CloseKeyboard();
				break;
			case VRKeyboardMode.photo:
				string photoPath = Application.dataPath + "/../" + curName + "." + ext;
				Debug.Log("Saving photo to " + photoPath);
				if (photoPath == string.Empty)
					return;
				
				int resWidth = 6000; 
				// Keeps the screen's aspect ratio: 1920×1080 gives 6000×3375.
				int resHeight = (int)(resWidth*((float)Screen.height/Screen.width));
				Global.inst.StartCoroutine(Global.inst.crTakePhoto(photoPath, resWidth, resHeight));
				CloseKeyboard();
				break;

			case VRKeyboardMode.export:
				string exportPath = Application.dataPath + "/../" + curName + "." + ext;

				Debug.Log("Exporting to " + exportPath);
				Global.inst.StartCoroutine(Global.inst.crExportOBJ(exportPath));
				CloseKeyboard();
				break;
		}
	}

	public void SetCaps(bool value)
	{
		isCaps = value;

		foreach (var key in keys)
		{
			// Rewrites the labels in place, so typed text follows their current case.
			key.text.text = isCaps ? key.text.text.ToUpper() : key.text.text.ToLower();
		}
	}
}
