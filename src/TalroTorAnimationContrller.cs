using UnityEngine;

/// <summary>
/// Drives the character's Animator (on the same object): plays the state named after
/// GameController.currentCharAction when the action changes, and the "isBoosting" bool.
/// </summary>
public class TalroTorAnimationContrller : MonoBehaviour
{
	public GameController gameControl;
	
	private string playingState;
	
	void Update()
	{
		string state = gameControl.currentCharAction.ToString();
		if(state != playingState)
		{
			GetComponent<Animator>().Play(state);
			playingState = state;
		}
	}
	
	public void TalroTorUseBoost(bool isBoosting)
	{
		GetComponent<Animator>().SetBool("isBoosting", isBoosting);
	}
}
