using UnityEngine;

public class Select : MonoBehaviour
{
	public static Select inst;
	public bool viewDragLocked;  // Set while a handle is dragged, so the view does not orbit

	void Awake()
	{
		inst = this;
	}
}
