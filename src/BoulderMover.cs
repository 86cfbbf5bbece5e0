using UnityEngine;

/// <summary>
/// A boulder that starts rolling left, on top of the course's own scrolling, once TransitionBoss
/// meets it; it rolls only while the run is going.
/// </summary>
public class BoulderMover : MonoBehaviour
{
	public GameController gameControl;
	public float rollSpeed = 3.0f;
	
	private bool isRolling;
	
	void Update()
	{
		if(isRolling && gameControl.currentState == GameController.GameStates.GAME)
			transform.Translate(-rollSpeed * Time.deltaTime, 0, 0);
	}
	
	public void StartRoll()
	{
		isRolling = true;
	}
}
