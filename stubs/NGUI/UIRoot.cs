// Stand-in for NGUI's UIRoot: the top of the interface, answering its logical size from the Screen.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	static readonly List<UIRoot> live = new List<UIRoot>();

	/// <summary>The logical height of the interface: the screen's height scales to this many units.</summary>
	public int manualHeight = 768;

	/// <summary>The first live (enabled, on an active object) UIRoot, or null: the game's own addition to NGUI.</summary>
	public static UIRoot Root { get { return live.Count > 0 ? live[0] : null; } }

	/// <summary>The logical height: manualHeight.</summary>
	public int activeHeight { get { return Mathf.Max(1, manualHeight); } }

	/// <summary>The logical width: the screen's width at the logical height's scale (1024 on a 1024x768 screen).</summary>
	public int activeWidth { get { return Mathf.RoundToInt(Screen.width * (float)activeHeight / Mathf.Max(1, Screen.height)); } }

	/// <summary>Screen pixels per logical unit (1 on a 1024x768 screen): the game's own addition to NGUI.</summary>
	public static float LogicalMultiplier
	{
		get
		{
			UIRoot root = Root;
			int logicalHeight = root != null ? root.activeHeight : 768;
			return Screen.height / (float)logicalHeight;
		}
	}

	/// <summary>Whether the screen has more pixels than logical units (a retina screen): the game's own addition to NGUI.</summary>
	public static bool IsHighQuality { get { return LogicalMultiplier > 1f; } }

	void OnEnable()
	{
		if (!live.Contains(this))
			live.Add(this);
	}

	void OnDisable()
	{
		live.Remove(this);
	}
}
