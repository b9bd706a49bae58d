/*
 * Runs an orbit camera that circles the point targetPos + offsetPos. OnDrag and OnZoom only store
 * the latest input. Update applies that input to the yaw, pitch, pan offset and distance (or
 * orthographic size), places the camera with CalcPos, and then decays the input so motion eases
 * out. Switches between perspective and orthographic are animated by coroutines that blend the
 * projection matrix element by element, and starting any blend stops the one already running. Each
 * frame also updates depth-of-field focus from a raycast through the screen centre.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CamControl : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; GameView forwards pointer drags through it.
	/// </summary>
	public static CamControl inst;

	/// <summary>
	/// Yaw and pitch in degrees, seeded from the transform in Awake and turned into rotation and
	/// position each Update.
	/// </summary>
	public float angleX;
	public float angleY;
	public float xSpeed = 1f;
	public float ySpeed = 1f;

	public float panSpeed = 0.1f;
	public float panSpeedDraft = 0.1f;
	public float mouseScrollPower = 0.5f;

	/// <summary>
	/// Pending input. Update consumes it every frame and then decays it.
	/// </summary>
	Vector3 dragDelta = Vector3.zero;
	Vector3 panDelta = Vector3.zero;
	float zoomPower = 0f;
	float zoomOrigTouchPointDistance = 0f;
	float zoomOrigDistance = 0f;
	public Camera camera;
	Matrix4x4 perspProj;
	Matrix4x4 orthoProj;

	public float dragSpeedKoeff = 0.5f;
	public float distance = 1f;
	public Vector3 targetPos = Vector3.zero;
	public Vector3 offsetPos = Vector3.zero;

	public float ReflMipOffsetCoeff = 1f;

	void Awake()
	{
		inst = this;
		angleX = transform.eulerAngles.y;
		angleY = transform.eulerAngles.x;
		camera = GetComponent<Camera>();
		perspProj = camera.projectionMatrix;

		// Applied once at startup, so the default 0.5 becomes 0.125.
		mouseScrollPower *= 0.25f;
	}

	public void OnDrag(Vector3 delta, bool isPan)
	{
		// Rotation is ignored during a touch pan so it cannot fight the pan, but a pan delta still
		// passes.
		if ( Select.inst.viewDragLocked ||
			TouchControl.inst.isZooming || 
			TouchControl.inst.isPanning && !isPan )
			return;

		// The newest delta replaces the stored one rather than adding to it.
		if(isPan)
			panDelta = delta;
		else
			dragDelta = delta;
	}

	public void OnZoom(float delta)
	{
		if (Select.inst.viewDragLocked)
			return;

		zoomPower = delta;
	}

	void Update()
	{
		// Scales inversely with screen width: 0.5 at 2000 px, 1.0 at 1000 px.
		dragSpeedKoeff = 0.5f * (2000f / Screen.width);
		angleX += dragDelta.x * xSpeed * Time.deltaTime * dragSpeedKoeff;
		angleY -= dragDelta.y * ySpeed * Time.deltaTime * dragSpeedKoeff;
		// DeltaAngle first maps the pitch into -180..180, so 350 becomes -10 instead of clamping
		// to 90.
		angleY = Mathf.Clamp(Mathf.DeltaAngle(0f, angleY), -90f, 90f);

        // Moves in the camera's right/up plane, scaled by distance, so a far camera pans farther
        // in world units.
        offsetPos -= (transform.right * panDelta.x + transform.up * panDelta.y) * (Global.inst.IsDraftMode ? panSpeedDraft : panSpeed) * distance;

		if (!Gallery.inst.isOpen() && Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0.01f)
			OnZoom(Input.GetAxis("Mouse ScrollWheel") * mouseScrollPower);

		if (!camera.orthographic)
		{
			// The zoom is multiplicative: a zoomPower of 0.1 adds 10%. Below 0.1 the value is
			// eased halfway back each frame (0.06 becomes 0.08), which gives a soft floor.
			distance += distance * zoomPower;
            if (distance < 0.1f)
                distance = Mathf.Lerp(distance, 0.1f, 0.5f);

			Shader.SetGlobalFloat("Refl_Mip_Offset", 0f);
		}
		else
		{
			camera.orthographicSize += camera.orthographicSize * zoomPower;
            
            if (camera.orthographicSize < 0.1f)
                camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, 0.1f, 0.5f);

			// Inversely proportional to the orthographic size and zero in perspective.
			Shader.SetGlobalFloat("Refl_Mip_Offset", 1f / (camera.orthographicSize) * ReflMipOffsetCoeff);
		}


		// Zooming out pulls the target and offset back toward the bounds centre by the same
		// fraction, so 0.1 covers 10% of the gap.
		if (zoomPower > 0f)
		{
			var dist2 = Vector3.Distance(targetPos, Global.inst.bounds.center);

			targetPos = Vector3.MoveTowards(targetPos, Global.inst.bounds.center, Mathf.Abs(dist2 * zoomPower));
			offsetPos = Vector3.MoveTowards(offsetPos, Vector3.zero, Mathf.Abs(offsetPos.magnitude  * zoomPower));
		}

		transform.rotation = Quaternion.Euler(angleY, angleX, 0f);
		transform.position = CalcPos();
		UpdateFocus();

		// Drag keeps 80% and zoom keeps 50% per frame, so a zoom of 0.1 keeps acting as 0.05,
		// 0.025 and so on.
		dragDelta *= 0.8f;
		panDelta *= 0.8f;
		zoomPower *= 0.5f;
	}

	/// <summary>
	/// Places the camera dist units back along its view direction. With orthoCorrection it instead
	/// uses the distance whose perspective frustum matches the orthographic size, for example size
	/// 1 at a 60° FOV gives about 1.73.
	/// </summary>
	public Vector3 CalcPos(bool orthoCorrection = false)
	{
		float dist = distance;
		if (orthoCorrection && camera.orthographic)
		{
			dist = camera.orthographicSize / Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);
		}

		return targetPos + offsetPos + Quaternion.Euler(angleY, angleX, 0f) * Vector3.forward * -dist;
	}

	/// <summary>
	/// Focuses on whatever the centre ray hits, or at 1000 on a miss. The aperture falls from 5 at
	/// 0.1 to 0.1 at 3 or beyond, so a hit at 1.55 gives 2.55.
	/// </summary>
	void UpdateFocus()
	{
		if (!Global.inst.ppNonDraft.depthOfField.enabled)
			return;

		var screenCenterPoint = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		RaycastHit hitInfo;
		bool focus = Physics.Raycast(screenCenterPoint, out hitInfo, Mathf.Infinity);

		var settings = Global.inst.ppNonDraft.depthOfField.settings;
		settings.focusDistance = focus ? hitInfo.distance : 1000;
		settings.aperture = Mathf.Lerp(5f, 0.1f, Mathf.InverseLerp(0.1f, 3, Mathf.Min(3, settings.focusDistance)));

		// The modified settings must be assigned back to the component to take effect.
		Global.inst.ppNonDraft.depthOfField.settings = settings;
	}

	/// <summary>
	/// Two presets, chosen by whether Sphere.inst exists.
	/// </summary>
	public void ResetCamera()
	{
		if(Sphere.inst != null)
		{
			angleX = -45;
			angleY = 5f;
			targetPos = Global.inst.bounds.center;
			offsetPos = Vector3.zero;
			distance = 8f;
		}
		else
		{
			angleX = 0f;
			angleY = 10f;
			targetPos = Vector3.zero;
			offsetPos = Vector3.zero;
			distance = 3.3f;
		}

	}

	/// <summary>
	/// Blends each of the 16 entries linearly: t=0 gives from and t=1 gives to.
	/// </summary>
	public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
	{
		Matrix4x4 ret = new Matrix4x4();
		for (int i = 0; i < 16; i++)
			ret[i] = Mathf.Lerp(from[i], to[i], time);
		return ret;
	}

	IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
	{
		float startTime = Time.time;
		while (Time.time - startTime < duration)
		{
			camera.projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
			// Waits one frame. The assignment after the loop lands exactly on dest, because the
			// last fraction is below 1.
			yield return 1;
		}

		camera.projectionMatrix = dest;
	}

	IEnumerator crLerpToOrtho(float duration)
	{
		float startTime = Time.time;

		Matrix4x4 srcMatrix = camera.projectionMatrix;

		float aspect = (float)Screen.width / Screen.height;
		// Half-height of the perspective frustum at the orbit distance, so the orthographic view
		// keeps the framing at the target. A distance of 3.3 at 60° gives about 1.905.
		float frustumHeight = distance * Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);
		orthoProj = Matrix4x4.Ortho(-frustumHeight * aspect, frustumHeight * aspect, -frustumHeight, frustumHeight, camera.nearClipPlane, camera.farClipPlane);

		while (Time.time - startTime < duration)
		{
			float factor = (Time.time - startTime) / duration;
			camera.projectionMatrix = MatrixLerp(srcMatrix, orthoProj, factor);

			yield return new WaitForEndOfFrame();
		}

		// Hands over to real orthographic mode at the matched size. Scale now depends only on the
		// size, so distance just moves the camera back.
		camera.orthographic = true;
		camera.orthographicSize = distance * Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);
		camera.ResetProjectionMatrix();
		distance = 30f;
	}

	public void LerpToOrtho(float duration)
	{
		// Cancels any running blend so that only one coroutine writes the projection.
		StopAllCoroutines();
		StartCoroutine(crLerpToOrtho(duration));
	}

	IEnumerator crLerpToPersp(float duration)
	{
		float startTime = Time.time;

		Matrix4x4 srcMatrix = camera.projectionMatrix;

		// Perspective is restored first to read the destination matrix, while srcMatrix still
		// holds the orthographic one. Distance is recomputed to keep the framing.
		camera.orthographic = false;
		camera.ResetProjectionMatrix();
		perspProj = camera.projectionMatrix;
		distance = camera.orthographicSize / Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);

		while (Time.time - startTime < duration)
		{
			float factor = (Time.time - startTime) / duration;
			camera.projectionMatrix = MatrixLerp(srcMatrix, perspProj, factor);

			yield return new WaitForEndOfFrame();
		}
		camera.orthographic = false;
		camera.ResetProjectionMatrix();
	}

	public void LerpToPersp(float duration)
	{
		StopAllCoroutines();
		StartCoroutine(crLerpToPersp(duration));
	}

	public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
	{
		StopAllCoroutines();
		return StartCoroutine(LerpFromTo(camera.projectionMatrix, targetMatrix, duration));
	}

	void OnApplicationFocus(bool hasFocus)
	{
	}
}
