using UnityEngine;

public class VRControl : MonoBehaviour
{
	public static VRControl inst;
	public bool isVR;
	public OVRInput.Controller mainTouch = OVRInput.Controller.RTouch;
	public Laser laser;  // The laser that dragged handles follow

	void Awake()
	{
		inst = this;
	}
}
