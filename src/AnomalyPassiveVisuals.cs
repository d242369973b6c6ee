/*
 * Forwards a one-time setup call and repeated grow and scale values to every entry in allVisuals,
 * in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnomalyPassiveVisuals : CachedMonoBehaviour
{
	private CripplingAnomaly myAnomaly;		

	public List<AnomalyVisualData> allVisuals = new List<AnomalyVisualData>();
	
	/// <summary>
	/// Hands each entry this component's cached transform.
	/// </summary>
	public void Inst()
	{
		foreach(AnomalyVisualData visual in allVisuals)
			visual.Instantiate(CachedTransform);
	}
	
	public void Refresh(float grow, Vector3 scale)
	{
		foreach(AnomalyVisualData visual in allVisuals)
			visual.Apply(grow, scale);
	}
}
