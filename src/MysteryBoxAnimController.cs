/*
 * Each frame, when acquiredBox is set, sets the Animator bool didAcquired to true and clears the
 * flag, so SetBool runs once per setting.
 */
using UnityEngine;

public class MysteryBoxAnimController : MonoBehaviour {

	[HideInInspector]
	public bool acquiredBox = false;

	void Start () {
		
	}
	
	void Update () {
		fnMyteryBoxController();
	}
	
	public void fnMyteryBoxController(){
		Animator boxAnimator = GetComponent<Animator>();
		
		if(acquiredBox == true){
			boxAnimator.SetBool("didAcquired",true);
			this.acquiredBox = false;
		}
	}
}
