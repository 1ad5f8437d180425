// Stand-in for Unity's AnimationState: one clip's play state inside an Animation (name, time, speed).
namespace UnityEngine
{
	public class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1f;
		public float length;

		public AnimationState(string name) { this.name = name; }

		public static implicit operator bool(AnimationState s) => s != null;
	}
}
