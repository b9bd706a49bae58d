/*
 * A model block, coloured by its style's current animation colour.
 */
using UnityEngine;

public class Module : MonoBehaviour
{
	public Style style = new Style();
	public Renderer body;

	public void UpdateBodyColor()
	{
		body.material.color = Global.inst.AnimColor(style);
	}
}
