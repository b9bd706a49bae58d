/*
 * A UI image over the 3D view that turns pointer drags into camera orbit or pan through
 * CamControl, and keeps hover and drag flags that other code can read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameView : MonoBehaviour, IDragHandler
{
	public static GameView inst;

	public bool isOver = false;
	public bool isDragging = false;


	void Awake()
	{
		inst = this;
	}

	public void OnDrag(PointerEventData eventData)
	{
		// The middle button or a held Left Ctrl pans; any other drag orbits.
		bool pan = eventData.button == PointerEventData.InputButton.Middle || Input.GetKey(KeyCode.LeftControl);
		CamControl.inst.OnDrag(new Vector3(eventData.delta.x, eventData.delta.y), pan);
	}

	public void OnBeginDrag()
	{
		isDragging = true;
	}

	public void OnEndDrag()
	{
		isDragging = false;
	}

	public void OnMouseEnter()
	{
		// Touch input leaves the hover flag unchanged.
		if (Input.touchCount > 0)
			return;

		isOver = true;
	}

	public void OnMouseExit()
	{
		if (Input.touchCount > 0)
			return;

		isOver = false;
	}

	public void SetActive(bool value)
	{
		if (value)
		{
			GetComponent<Image>().enabled = true;
		}
		else
		{
			// Clears the flags so hidden state does not linger.
			GetComponent<Image>().enabled = false;

			isDragging = false;
			isOver = false;
		}
	}
}
