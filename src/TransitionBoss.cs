/*
 * Trigger handler for a GameController-linked collider. A collider named SafeMarker sets the
 * controller's safeMarker flag, and any collider whose grandparent has a BoulderMover starts that
 * boulder rolling.
 */
using UnityEngine;

public class TransitionBoss : MonoBehaviour
{
	public GameController gameControl;
	
	private float previousOffset;
	
	
	void Start ()
	{		
		
	}
	
	void Update ()
	{
		
	}
	
	void OnTriggerEnter(Collider other)
	{		
		if(other.name == "SafeMarker")
		{
			gameControl.safeMarker = true;			
					
		}
		
		if(other.transform.parent != null && other.transform.parent.parent != null)
		{
			GameObject boulderBase = other.transform.parent.parent.gameObject;
		
			BoulderMover boulder = boulderBase.GetComponent<BoulderMover>();
			if(boulder != null)
			{
				boulder.StartRoll();
			}
		}
	}
}
