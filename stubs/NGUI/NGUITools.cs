// Stand-in for NGUITools: the few helpers the game calls; no sound is played.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Whether the behaviour is enabled on an active object.</summary>
	public static bool GetActive(Behaviour behaviour)
	{
		return behaviour != null && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
	}

	/// <summary>Plays nothing (there is no sound here) and answers no source.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return null;
	}

	/// <summary>
	/// Fits the box to the widgets on its object and under it (inactive ones too when
	/// considerInactive), in the object's space. No widget: the box stays as it is.
	/// </summary>
	public static void UpdateWidgetCollider(BoxCollider2D box, bool considerInactive)
	{
		if (box == null)
			return;
		Transform root = box.transform;
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		foreach (UIWidget w in box.gameObject.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled)
				continue;
			Vector2 pivot = UIWidget.PivotOffset(w.pivot);
			float left = -pivot.x * w.width, bottom = -pivot.y * w.height;
			Vector2[] corners =
			{
				new Vector2(left, bottom), new Vector2(left + w.width, bottom),
				new Vector2(left, bottom + w.height), new Vector2(left + w.width, bottom + w.height),
			};
			foreach (Vector2 corner in corners)
			{
				Vector3 local = root.InverseTransformPoint(w.transform.TransformPoint(new Vector3(corner.x, corner.y, 0f)));
				if (!any)
				{
					min = max = new Vector2(local.x, local.y);
					any = true;
				}
				else
				{
					min = Vector2.Min(min, new Vector2(local.x, local.y));
					max = Vector2.Max(max, new Vector2(local.x, local.y));
				}
			}
		}
		if (!any)
			return;
		box.offset = (min + max) * 0.5f;
		box.size = max - min;
	}
}
