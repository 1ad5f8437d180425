// Stand-in for the Unity engine's legacy Animation (its clips and their AnimationStates), AnimationClip, Animator and MeshRenderer: they keep the clip or state asked for and play no time, so a clip ends as soon as it starts.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour, IEnumerable
	{
		public WrapMode wrapMode;
		public AnimationClip clip;
		// the clips the inspector gives it (Unity's serialized m_Animations), each with its state
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public bool isPlaying => false;
		public bool IsPlaying(string name) => false;
		public AnimationState this[string name] { get { if (!states.ContainsKey(name) && GetClip(name) != null) states[name] = new AnimationState(name); AnimationState st; return states.TryGetValue(name, out st) ? st : null; } }
		public IEnumerator GetEnumerator() => m_Animations.Select(c => this[c.name]).GetEnumerator();
		public AnimationClip GetClip(string name) => System.Array.Find(m_Animations, c => c.name == name);
		public bool Play() => clip != null;
		public bool Play(string name) => GetClip(name) != null;
		public void PlayQueued(string name) { Play(name); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFadeQueued(string name, float fadeLength) { Play(name); }
		public void Stop() { }
		public void Stop(string name) { }
		public void Sample() { }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public bool IsName(string n) => name == n;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		string state;
		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { name = state };
	}

	public class MeshRenderer : Renderer
	{
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
}
