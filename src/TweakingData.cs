/*
 * At start, tells the assigned GameController to recompute its jump values.
 */
using UnityEngine;

public class TweakingData : MonoBehaviour
{
	public GameController gameControl;
	
	void Start ()
	{
		gameControl.UpdateJumpValues();		
	}
	

	void Update ()
	{
	
	}
}
