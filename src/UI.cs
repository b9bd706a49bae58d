/*
 * Holds the scene's UI references and palette, and turns palette clicks into colour changes.
 * OnPaletteColor stores the clicked button's colorButtons index at Anim's current step, refreshes
 * the step buttons, module colours and floor, then leaves only the matching button on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
	public static UI inst;

	// Step animation panel
	public PlayButton animPlay;
	public ButtonWithText animAdd;
	public RectTransform animStepButtonParent;
	public RectTransform animScrollContent;
	public Text animFadeTime;
	public Text animHoldTime;
	public ButtonWithText animFadeMinus;
	public ButtonWithText animFadePlus;
	public ButtonWithText animHoldMinus;
	public ButtonWithText animHoldPlus;
	public Color[] palette;
	public ButtonWithText[] colorButtons;  // One per palette colour

	// Gallery
	public GameObject galRootObject;
	public Image galBackground;
	public Text galLoadingText;
	public RectTransform galScrollBar;
	public RectTransform galContent;

	public ButtonWithText bArticles;
	public ButtonWithText bDraftMode;
	public UIVR uiVR;

	void Awake()
	{
		inst = this;
	}

	public Color GetStepColor(int step)
	{
		return Global.inst.StepColor(Global.inst.style, step);
	}

	// Marks the palette button of the current step's colour
	public void SelectCurColor()
	{
		for (int i = 0; i < colorButtons.Length; ++i)
			colorButtons[i].SetOn(i == Global.inst.style.colors[Anim.inst.CurStep]);
	}

	// A palette button sets the current step's global colour
	public void OnPaletteColor(ButtonWithText button)
	{
		// Array.IndexOf gives -1 for a button not in colorButtons, which clears the step's colour.
		Global.inst.style.colors[Anim.inst.CurStep] = Array.IndexOf(colorButtons, button);
		Anim.inst.UpdateButtons();
		Anim.inst.UpdateModuleColors();
		Global.inst.UpdateFloorColor();
		SelectCurColor();
	}
}
