/*
 * Drives a VR controller's pointer beam. Each frame it raycasts forward, shortens the line to the
 * hit, and sends enter, exit, down, drag and up events to the DragHandle under the ray. Trigger
 * pressure and hits brighten the beam.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
	public LineRenderer line;
	public bool isOverUI = false;
	Material mat;

	public float bright = 0.5f;
	public float brightSmoothTime = 0.1f;
	float curBright = 1f;
	float targetBright = 1f;
	float brightSpeed;

	public DragHandle overHandle;
	public bool isDraggingHandle;

	void Start()
	{
		mat = line.material;
	}

	void Update()
	{
		float len = 10f;
		targetBright = 0.25f;
		isOverUI = false;

		RaycastHit hit;
		bool handleRaySuccess = false;

		// While a handle is being dragged, no raycast runs, so the drag continues until the
		// trigger is released even if the ray leaves the handle.
		if (overHandle != null && overHandle.isDragging)
		{
			handleRaySuccess = true;
			overHandle.OnMouseDrag();
			if (OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, VRControl.inst.mainTouch))
			{
				overHandle.OnMouseUp();
				isDraggingHandle = false;
			}
		}
		else if (Physics.Raycast(transform.position, transform.forward, out hit, 10000f, Global.inst.layerMaskLaser))
		{
			len = hit.distance;
			targetBright += 0.5f;

			if (hit.collider.gameObject.layer == LayerMask.NameToLayer("UI"))
			{
				isOverUI = true;
			}

			if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Handle"))
			{
				var prevHandle = overHandle;
				overHandle = hit.collider.GetComponent<DragHandle>();
				overHandle.OnMouseEnter();
				handleRaySuccess = true;

				// The previous handle gets its exit only after the new one has entered.
				if(prevHandle != null && overHandle != prevHandle)
					prevHandle.OnMouseExit();
			}
		}

		if(!handleRaySuccess && overHandle != null)
		{
			overHandle.OnMouseExit();
			overHandle = null;
		}

		if (OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, VRControl.inst.mainTouch) && overHandle != null)
		{
			overHandle.OnMouseDown();
			isDraggingHandle = true;
		}

		// Stretches the line along local z in proportion to len, which is 10 on a miss.
		line.transform.localScale = new Vector3(1f, 1f, len / 0.27777f);

		// Trigger pressure adds up to 0.25 per frame before SmoothDamp pulls the value toward the
		// target.
		curBright = curBright + OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, VRControl.inst.mainTouch) * 0.25f;

		if (Global.inst.IsDraftMode)
			targetBright *= 3f;

		curBright = Mathf.SmoothDamp(curBright, targetBright, ref brightSpeed, brightSmoothTime);

		var col = Global.inst.IsDraftMode ? Color.black : Color.white;
		mat.SetColor("_TintColor", new Color(col.r, col.g, col.b, curBright * bright));
	}
}
