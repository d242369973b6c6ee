/*
 * Tests whether the mob sees the player: the line from its eyes to the player's mid-height must be
 * within ViewDistance, inside the view cone and not blocked by obstacle layers; only a success
 * updates LastSeenPosition.
 */
using System;
using UnityEngine;

namespace AIHelpers
{
	/// <summary>
	/// What a mob sees: the player within ViewDistance and ViewAngle of its eyes, with nothing on
	/// the ObstaclesMask layers in between.
	/// </summary>
	[Serializable]
	public class AIVisionController
	{
		public float eyeHeight = 1.6f;
		public float ViewDistance = 25f;
		public float ViewAngle = 120f;
		public int ObstaclesMask = 1610617856;

		[NonSerialized]
		public Vector3 LastSeenPosition;

		[NonSerialized]
		private BetterAI ai;

		public void Init(BetterAI ai)
		{
			this.ai = ai;
		}

		public bool CanSeePlayerTarget()
		{
			FPSPlayer player = FPSPlayer.Instance;
			// A ViewDistance of 0, which blind mobs are given, means nothing is ever seen.
			if (player == null || player.IsDead || ViewDistance <= 0f)
			{
				return false;
			}
			Transform trans = ai.CachedTransform;
			Vector3 eyes = trans.position + Vector3.up * eyeHeight;
			Vector3 target = player.CachedTransform.position + Vector3.up * (player.Collision.height * 0.5f);
			Vector3 toTarget = target - eyes;
			// Squared lengths avoid a square root; the cone is split around forward, so 120
			// degrees allows 60 each side.
			if (toTarget.sqrMagnitude > ViewDistance * ViewDistance || Vector3.Angle(trans.forward, toTarget) > ViewAngle * 0.5f)
			{
				return false;
			}
			if (Physics.Linecast(eyes, target, ObstaclesMask))
			{
				return false;
			}
			LastSeenPosition = player.CachedTransform.position;
			return true;
		}
	}
}
