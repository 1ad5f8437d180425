// Stand-in for Unity's immediate-mode GUIStyle: a style object the debug overlay keeps; nothing is drawn.
namespace UnityEngine
{
	public class GUIStyle
	{
	}
}
