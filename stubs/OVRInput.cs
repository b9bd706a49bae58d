// Stand-in for OVRInput, the VR controller's input (a device): the host sets the main controller's index trigger
// pressure; down and up are its edges between frames.
public static class OVRInput
{
	public enum Button { PrimaryIndexTrigger }
	public enum Axis1D { PrimaryIndexTrigger }
	public enum Controller { LTouch, RTouch }

	public static float trigger;
	static float last;

	public static float Get(Axis1D axis, Controller controller) => trigger;
	public static bool GetDown(Button button, Controller controller) => trigger >= 0.5f && last < 0.5f;
	public static bool GetUp(Button button, Controller controller) => trigger < 0.5f && last >= 0.5f;

	internal static void EndFrame() => last = trigger;
}
