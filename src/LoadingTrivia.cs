using UnityEngine;

/// <summary>
/// The loading-trivia screen of the run scene: shows for showDuration seconds, then tells the
/// scene's GameController it is done and goes away.
/// </summary>
public class LoadingTrivia : MonoBehaviour
{
	public float showDuration = 3.0f;
	
	private float timer;
	
	void Update()
	{
		timer += Time.deltaTime;
		if(timer >= showDuration)
		{
			GameController gc = GameObject.Find("Controller").GetComponent<GameController>();
			gc.isDoneLoadingTrivia = true;
			Destroy(gameObject);
		}
	}
}
