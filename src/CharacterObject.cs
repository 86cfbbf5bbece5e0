using UnityEngine;

/// <summary>
/// Sits on the character next to its CharacterController; tells the GameController what the
/// character touches. Touched things are known by their names (see the run scene conventions).
/// </summary>
public class CharacterObject : MonoBehaviour
{
	public GameController gameControl;
	
	void OnTriggerEnter(Collider other)
	{
		string n = other.name;
		CourseInfo course = CourseOf(other.transform);
		bool inGame = gameControl.currentState == GameController.GameStates.GAME;
		
		if(n == "Ground")
		{
			gameControl.lastTouchedCourseInfo = course;
		}
		else if(n == "Coin")
		{
			gameControl.AddCoin();
			other.gameObject.SetActive(false);
		}
		else if(n == "BoostPickup" || n == "ShieldPickup")
		{
			other.gameObject.SetActive(false);
			// a tweaker run touches no stock
			if(!DataHolder.Instance.isTweakerGame)
			{
				if(n == "BoostPickup")
					gameControl.AddBoost();
				else
					gameControl.AddShield();
			}
		}
		else if(n == "MysteryBox")
		{
			gameControl.didGetMysteryBox = true;
			other.GetComponent<MysteryBoxAnimController>().acquiredBox = true;
		}
		else if(n.StartsWith("Hazard_"))
		{
			if(inGame && !gameControl.IsShielding() && !gameControl.IsCharBoosting() && !gameControl.IsCharInvul())
			{
				gameControl.lastTouchedCourseInfo = course;
				gameControl.obsPoint = other.bounds.max.y;
				gameControl.EndGame(0);
			}
		}
		else if(n.StartsWith("HazardCleared_"))
		{
			if(inGame && !DataHolder.Instance.isTweakerGame)
			{
				DataHolder.Instance.currentRunHazards++;
				DataHolder.Instance.currentRunHazardsList[HazardType(n)]++;
			}
		}
		else if(n.StartsWith("Gap"))
		{
			gameControl.gapCi = course;
			gameControl.fallZoneIdx = int.Parse(n.Substring(3));
		}
		else if(n == "DeathZone")
		{
			gameControl.EndGame(1);
		}
	}
	
	/// <summary>Hazard type index from a name: Croc 0, Boulder 1, Bonfire 2.</summary>
	int HazardType(string hazardName)
	{
		if(hazardName.Contains("Croc"))
			return 0;
		if(hazardName.Contains("Boulder"))
			return 1;
		return 2;
	}
	
	CourseInfo CourseOf(Transform t)
	{
		while(t != null && t.GetComponent<CourseInfo>() == null)
			t = t.parent;
		return (t != null) ? t.GetComponent<CourseInfo>() : null;
	}
}
