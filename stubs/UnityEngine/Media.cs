// Plain stand-in for the Unity engine's animation, audio and sprite types: Animator, AudioSource, AudioClip, Sprite, SpriteRenderer (Unity cannot be had here).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object { }

	public struct AnimatorClipInfo { public AnimationClip clip; }

	// Parameters and the current state only; Play(state) makes that state's clip the current one.
	public class Animator : Behaviour
	{
		public float speed = 1f;
		readonly Dictionary<string, bool> bools = new();
		AnimationClip current;
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		public void Play(string stateName) => current = new AnimationClip { name = stateName };
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
			current is null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = current } };
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	// Records what plays: isPlaying is true from Play until Stop (while enabled and active).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		bool playing;
		public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;
		public void Play() { if (enabled && gameObject.activeInHierarchy) playing = true; }
		public void Stop() => playing = false;
	}

	public class Sprite : Object { public Sprite(string name) => this.name = name; }

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public bool enabled = true;
	}
}
