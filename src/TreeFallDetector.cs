/*
 * A child trigger that calls its tree's OnFallen once, on first contact with a collider on layer
 * 10. Reset re-arms it, and MarkAsTriggered disarms it.
 */
using UnityEngine;

public class TreeFallDetector : CachedMonoBehaviour
{
	private TreeController owner;
	private bool bTriggered;
	
	void Awake()
	{
		owner = CachedTransform.parent.GetComponent<TreeController>();
	}
	
	public void Reset()
	{
		bTriggered = false;
	}
	
	public void MarkAsTriggered()
	{
		bTriggered = true;
	}
	
	void OnTriggerEnter(Collider collision)
	{
		if (!bTriggered && collision.gameObject.layer == 10)
		{
			bTriggered = true;
			owner.OnFallen();
		}
	}
}
