using UnityEngine;

/// <summary>
/// Marks the holder of the hazard prefabs (GameController.hazardPrefabsHolder); no behaviour.
/// </summary>
public class HazardsPointer : MonoBehaviour
{
}
