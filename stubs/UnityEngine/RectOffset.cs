// Stand-in for the Unity engine's RectOffset: the four edge offsets of a rectangle.
namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
	}
}
