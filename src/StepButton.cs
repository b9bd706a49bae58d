/*
 * Holds one animation step's fade and hold times. Awake wires its button to make Anim's current
 * step this Id and its remove button to remove the current step. Setting Id relabels the button
 * one-based, so Id 0 reads 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class StepButton : MonoBehaviour
{
	public ButtonWithText button;  // Selects the step; its label is the step's number
	public ButtonWithText remove;  // Shown on the selected step only
	public Image colorImage;
	public float fade;
	public float hold;
	private int id;

	public bool Selected
	{
		get { return button.isOn; }
		set
		{
			button.SetOn(value);
			remove.gameObject.SetActive(value);
		}
	}
	public Color Color
	{
		get { return colorImage.color; }
		set { colorImage.color = value; }
	}
	public int Id
	{
		get { return id; }
		set
		{
			id = value;
			button.text.text = (id + 1).ToString();
		}
	}

	void Awake()
	{
		button.onClick.AddListener(b => Anim.inst.CurStep = Id);
		remove.onClick.AddListener(b => Anim.inst.RemoveStep());
	}

	public void SetMirror(bool mirror)
	{
		colorImage.transform.localScale = new Vector3(mirror ? -1 : 1, 1, 1);
	}
}
