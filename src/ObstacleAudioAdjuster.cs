using UnityEngine;

public class ObstacleAudioAdjuster : MonoBehaviour {
	public AudioSource ownAudioSource;
	public float baseVolume;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Reapplied every frame so a change to the SFX setting takes effect immediately, e.g. 0.5
		// × 0.8 gives 0.4.
		this.ownAudioSource.volume = DataHolder.Instance.sfxVolume*baseVolume;
	}
}
