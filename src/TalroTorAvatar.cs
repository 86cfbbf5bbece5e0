using UnityEngine;

/// <summary>
/// Shows the selected attire's object and hides the others.
/// </summary>
public class TalroTorAvatar : MonoBehaviour
{
	public GameObject[] attires;
	
	public void SwitchAvatar(int attire)
	{
		for(int i = 0; i < attires.Length; i++)
		{
			attires[i].SetActive(i == attire);
		}
	}
}
