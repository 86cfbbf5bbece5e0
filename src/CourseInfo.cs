using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A course prefab's root. Asks the GameController for the next course once its right end has
/// scrolled in to the spawn point, and removes itself once it has scrolled as far off to the left.
/// </summary>
public class CourseInfo : MonoBehaviour
{
	public GameController gameControl;
	
	public float courseWidth = 1750.079f;
	public GameObject mysteryBox;
	public GameObject[] continuePoints;
	
	void Start()
	{
		// The scene's first course is not generated, so it gets its boulders' controller and its
		// tiles here.
		UpdateObstaclePoints(gameControl);
		UpdatePlatformPieceSprites();
	}
	
	void Update()
	{
		List<GameObject> plats = gameControl.activePlatforms;
		float rightEnd = transform.localPosition.x + courseWidth;
		float spawnX = gameControl.platformSpawnPoint.localPosition.x;
		
		if(plats[plats.Count - 1] == gameObject && rightEnd <= spawnX)
			gameControl.AddPlatformPiece();
		
		if(rightEnd < -spawnX)
		{
			plats.Remove(gameObject);
			Destroy(gameObject);
		}
	}
	
	public void UpdateObstaclePoints(GameController gc)
	{
		gameControl = gc;
		foreach(BoulderMover boulder in GetComponentsInChildren<BoulderMover>())
		{
			boulder.gameControl = gc;
		}
	}
	
	/// <summary>
	/// A tile named after one of the controller's sprite arrays without "Sprites" (e.g. "basicTile",
	/// "moundCornerLeft") gets that array's sprite for the environment: [0] forest, [1] desert.
	/// </summary>
	public void UpdatePlatformPieceSprites()
	{
		int env = (gameControl.lastGeneratedEnv == GameController.CurrentEnvironment.DESERT) ? 1 : 0;
		foreach(SpriteRenderer tile in GetComponentsInChildren<SpriteRenderer>())
		{
			System.Reflection.FieldInfo field = typeof(GameController).GetField(tile.name + "Sprites");
			Sprite[] sprites = (field != null) ? field.GetValue(gameControl) as Sprite[] : null;
			if(sprites != null && sprites.Length > env)
				tile.sprite = sprites[env];
		}
	}
	
	/// <summary>
	/// Turns the course's hazard colliders (and their cleared markers) on or off; a revive turns
	/// them off on the course the character died on, so it is not killed again at once.
	/// </summary>
	public void FlipFlopColliders(bool isOn)
	{
		foreach(Collider col in GetComponentsInChildren<Collider>())
		{
			if(col.name.StartsWith("Hazard"))
				col.enabled = isOn;
		}
	}
	
	public void PauseUnpauseObstacles(bool isPaused)
	{
		foreach(Animator anim in GetComponentsInChildren<Animator>())
		{
			anim.speed = isPaused ? 0f : 1f;
		}
	}
}
