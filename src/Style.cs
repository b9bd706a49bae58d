using System;
using System.Linq;

/// <summary>
/// A palette index per step, -1 for none. A module's -1 follows the global colour of that step.
/// </summary>
[Serializable]
public class Style
{
	public int[] colors = Enumerable.Repeat(-1, 100).ToArray();
}
