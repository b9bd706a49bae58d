/*
 * On press the handle records its distance from the laser and sets Select's view-drag lock. Each
 * drag step puts it that far out along the laser's forward direction, and release clears the lock.
 */
using UnityEngine;

// A handle that the VR laser drags along its ray
public class DragHandle : MonoBehaviour
{
	public bool isOver;
	public bool isDragging;
	private float grabDistance;

	public void OnMouseEnter()
	{
		isOver = true;
	}

	public void OnMouseExit()
	{
		isOver = false;
	}

	public void OnMouseDown()
	{
		isDragging = true;
		Select.inst.viewDragLocked = true;
		grabDistance = Vector3.Distance(VRControl.inst.laser.transform.position, transform.position);
	}

	public void OnMouseDrag()
	{
		Transform laser = VRControl.inst.laser.transform;
		transform.position = laser.position + laser.forward * grabDistance;
	}

	public void OnMouseUp()
	{
		isDragging = false;
		Select.inst.viewDragLocked = false;
	}
}
