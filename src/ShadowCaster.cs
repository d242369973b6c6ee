using UnityEngine;

/// <summary>
/// A prefab's blob shadow; spawn zones keep the shadow's size clear of their edges.
/// </summary>
public class ShadowCaster : MonoBehaviour
{
	public int ShadowSize;
}
