/*
 * A labelled UI button that reacts to a pointer click only while interactable. A toggle first
 * flips its on state, which tweens the image over a quarter second to the selected or normal
 * colour, and then onClick is raised with the button itself. Fade tweens the alpha of a
 * CanvasGroup that the object must carry.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonWithText : MonoBehaviour, IPointerClickHandler
{
	[Serializable]
	public class ClickEvent : UnityEvent<ButtonWithText> { }

	public Image image;
	public Image imageDesat;       // Shown over the image while the button is not interactable
	public Text text;
	public StateColour colors = new StateColour();
	public bool isToggle;
	public bool isOn;
	public bool isInteractable = true;
	public bool customStartColor;  // The image keeps its own colour at start (gallery thumbnails)
	public string openFilePath;
	public Texture2D envTex;
	public ClickEvent onClick = new ClickEvent();

	void Start()
	{
		if (!customStartColor) UpdateColor(0);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!isInteractable) return;
		if (isToggle) SetOn(!isOn);
		onClick.Invoke(this);
	}

	public void SetOn(bool value)
	{
		isOn = value;
		UpdateColor(0.25f);
	}

	public void SetInteractable(bool value)
	{
		isInteractable = value;
		imageDesat.gameObject.SetActive(!value);
	}

	public void UpdateColor(float time)
	{
		// Killing the image's running colour tween first keeps an older one from overwriting this
		// colour.
		DOTween.Kill(image);
		DOTween.To(() => image.color, x => image.color = x, isOn ? colors.selected : colors.normal, time).SetTarget(image).SetEase(Ease.OutCubic);
	}

	public void Fade(float time, bool fadeOut)
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		DOTween.To(() => group.alpha, x => group.alpha = x, fadeOut ? 0f : 1f, time).SetEase(Ease.OutCubic);
	}
}
