// Stand-in for the CurvedUI plug-in (rendering): nothing is drawn here, so there is nothing to bend.
namespace CurvedUI
{
	public class CurvedUISettings : UnityEngine.MonoBehaviour
	{
		public void AddEffectToChildren() { }
	}
}
