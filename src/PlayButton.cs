/*
 * Relabels the ButtonWithText on its own object Stop while playing, Play otherwise.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	public void SetPlaying(bool playing)
	{
		GetComponent<ButtonWithText>().text.text = playing ? "Stop" : "Play";
	}
}
