/*
 * Blends a camera's projection matrix over time, element by element, as a standalone component.
 */
using System.Collections;
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour
{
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
			GetComponent<Camera>().projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
			yield return 1;
		}

		GetComponent<Camera>().projectionMatrix = dest;
	}

	/// <summary>
	/// Restarting cancels the previous blend. The returned Coroutine lets a caller yield until the
	/// blend finishes.
	/// </summary>
	public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
	{
		StopAllCoroutines();
		return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration));
	}

}
