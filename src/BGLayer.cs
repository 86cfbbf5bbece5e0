using UnityEngine;

/// <summary>
/// One background layer. GameController scrolls its pieces left; a piece that has gone off to the
/// left is moved to the right end of the layer, so the layer scrolls endlessly.
/// </summary>
public class BGLayer : MonoBehaviour
{
	public GameObject[] bgPieces;
	public float bgPieceMoveSpeed = 1.0f;
	public float pieceWidth;
	
	void Update()
	{
		float layerWidth = pieceWidth * bgPieces.Length;
		foreach(GameObject piece in bgPieces)
		{
			Vector3 pos = piece.transform.localPosition;
			if(pos.x < -layerWidth / 2f)
				piece.transform.localPosition = new Vector3(pos.x + layerWidth, pos.y, pos.z);
		}
	}
}
