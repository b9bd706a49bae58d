using UnityEngine;
using UnityEngine.UI;

public class UIVR : MonoBehaviour
{
	public Image blackness;  // Backdrop behind the VR keyboard
}
