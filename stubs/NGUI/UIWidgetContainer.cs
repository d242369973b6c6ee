// Stand-in for NGUI's UIWidgetContainer: the base of the game's controls, a behaviour with cached object and transform.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
	// CachedGameObject and CachedTransform: the game's own addition to NGUI.
	public GameObject CachedGameObject { get { return gameObject; } }

	public Transform CachedTransform { get { return transform; } }
}
