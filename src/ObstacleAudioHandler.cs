/*
 * Plays a sound on ownSource whenever the Animator's layer-0 clip changes, using the sfxClip at
 * the clip name's position in animClipName. The first clip seen is only recorded, and a new name
 * missing from the list is recorded without playing anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleAudioHandler : MonoBehaviour {
	public Animator ani;
	string currentAnimationName;
	public List<string> animClipName;
	public AudioClip[] sfxClip;
	public AudioSource ownSource;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(string.IsNullOrEmpty(currentAnimationName) && this.ani.GetCurrentAnimatorClipInfo(0).Length > 0)
		{
			currentAnimationName = this.ani.GetCurrentAnimatorClipInfo(0)[0].clip.name;
		}

		if(!string.IsNullOrEmpty(currentAnimationName) && this.ani.GetCurrentAnimatorClipInfo(0).Length > 0)
		{
			string newAnimationClipName = this.ani.GetCurrentAnimatorClipInfo(0)[0].clip.name;

			if(currentAnimationName != newAnimationClipName)
			{
				// sfxClip needs an entry at every index of animClipName, since the name's list
				// position picks the sound.
				int idx = this.animClipName.IndexOf(newAnimationClipName);

				if(idx >= 0)
				{
					this.ownSource.GetComponent<AudioSource>().clip = this.sfxClip[idx];
					this.ownSource.GetComponent<AudioSource>().Stop();
					this.ownSource.GetComponent<AudioSource>().Play();
				}
				currentAnimationName = newAnimationClipName;
			}
		}
	}
}
