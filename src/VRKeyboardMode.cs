/// <summary>
/// Four modes, valued 0 to 3 in order; Call parses them by name.
/// </summary>
public enum VRKeyboardMode { save, screenshot, photo, export }
