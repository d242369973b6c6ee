using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// An invisible mob shows itself (renderers, radar and indicators) only while it attacks.
	/// </summary>
	[Serializable]
	public class AIInvisibleControls
	{
		public bool UseInvisibility;

		[NonSerialized]
		private bool shown;

		public bool ShowStuff
		{
			get { return !UseInvisibility || shown; }
		}

		public void StateChange(Transform trans, MobState state, bool isAttacking)
		{
			if (!UseInvisibility)
			{
				return;
			}
			shown = isAttacking || state == MobState.Attacking;
			Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = shown;
			}
		}
	}
}
