using UnityEngine;

// Marks the sphere model
public class Sphere : MonoBehaviour
{
	public static Sphere inst;

	void Awake()
	{
		inst = this;
	}
}
