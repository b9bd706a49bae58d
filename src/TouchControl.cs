using UnityEngine;

// Two fingers: a pinch zooms, a joint move pans. The gesture is chosen on the first move and kept until they lift.
public class TouchControl : MonoBehaviour
{
	public static TouchControl inst;
	public bool isZooming;
	public bool isPanning;
	private bool isDown;
	private float prevDistance;
	private Vector2 prevCenter;

	void Awake()
	{
		inst = this;
	}

	void Update()
	{
		if (Input.touchCount < 2)
		{
			isDown = isZooming = isPanning = false;
			return;
		}

		Vector2 a = Input.GetTouch(0).position, b = Input.GetTouch(1).position;
		float distance = Vector2.Distance(a, b);
		Vector2 center = (a + b) * 0.5f;
		if (isDown)
		{
			float pinch = distance - prevDistance;
			Vector2 move = center - prevCenter;
			if (!isZooming && !isPanning)
			{
				isZooming = Mathf.Abs(pinch) > move.magnitude;
				isPanning = !isZooming && move.magnitude > 0;
			}
			// Spreading the fingers zooms in. CamControl halves the zoom each frame, so half the pinch's share
			// gives about the pinch's change in all.
			if (isZooming) CamControl.inst.OnZoom(-0.5f * pinch / prevDistance);
			if (isPanning) CamControl.inst.OnDrag(move, true);
		}
		isDown = true;
		prevDistance = distance;
		prevCenter = center;
	}
}
