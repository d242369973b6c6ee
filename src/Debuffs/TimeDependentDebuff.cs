using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// A debuff that starts after Delay, acts every Period seconds and ends after Duration, unless
	/// it lasts forever. With ManualActivation its applier switches it on and off (isActive).
	/// </summary>
	public abstract class TimeDependentDebuff : BaseDebuff
	{
		public float Duration;
		public float Delay;
		public float Period = 1f;
		/// <summary>
		/// An inactive debuff stays held but does not act.
		/// </summary>
		public bool isActive = true;

		private bool manualActivation;
		private bool lastingForever;
		private bool bBoundToSource;
		private bool bStarted;
		private float startTime;
		private float endTime;
		private float nextTickTime;

		protected TimeDependentDebuff()
		{
		}

		protected TimeDependentDebuff(float duration, float delay, float period)
		{
			Duration = duration;
			Delay = delay;
			Period = period;
		}

		/// <summary>
		/// Setting it makes the debuff inactive until its applier activates it.
		/// </summary>
		public bool ManualActivation
		{
			get { return manualActivation; }
			set
			{
				manualActivation = value;
				if (value)
				{
					isActive = false;
				}
			}
		}

		/// <summary>
		/// A lasting debuff never runs out. Clearing the flag lets an active debuff act for one
		/// more Duration, and ends an inactive one at once.
		/// </summary>
		public bool LastingForever
		{
			get { return lastingForever; }
			set
			{
				if (lastingForever && !value)
				{
					endTime = isActive ? Time.time + Duration : Time.time;
				}
				lastingForever = value;
			}
		}

		public override void FromParams(AllDebuffParameters parameters)
		{
			base.FromParams(parameters);
			Duration = parameters.Duration;
			Delay = parameters.Delay;
			Period = parameters.Period;
		}

		/// <summary>
		/// Takes new values (an anomaly's refresh at a new distance) without restarting the timing.
		/// </summary>
		public void AddParams(AllDebuffParameters parameters)
		{
			float duration = Duration;
			FromParams(parameters);
			Duration = duration;
		}

		/// <summary>
		/// Changes the debuff's strength while it is held.
		/// </summary>
		public virtual void UpgradeDebuff(float value)
		{
		}

		public override bool OnApply(DebuffsController controller)
		{
			base.OnApply(controller);
			startTime = Time.time + Delay;
			endTime = startTime + Duration;
			nextTickTime = startTime;
			// A lasting debuff of the player without a source belongs to the current player object,
			// so it ends with that scene.
			if (sourceObj == null && lastingForever && controller.Player != null && FPSPlayer.Instance != null)
			{
				sourceObj = FPSPlayer.Instance.CachedGameObject;
			}
			bBoundToSource = sourceObj != null;
			return true;
		}

		public override bool Tick()
		{
			float now = Time.time;
			if ((lastingForever && bBoundToSource && sourceObj == null) || (!lastingForever && now >= endTime))
			{
				return false;
			}
			if (!isActive || now < startTime)
			{
				return true;
			}
			if (!bStarted)
			{
				bStarted = true;
				OnStart();
			}
			float period = Mathf.Max(Period, 0.02f);
			while (now >= nextTickTime && isActive)
			{
				nextTickTime += period;
				OnTick();
			}
			return true;
		}

		public override void OnRemove()
		{
			if (bStarted)
			{
				OnEnd();
			}
		}

		/// <summary>
		/// Share of the whole amount given per tick when it is spread over Duration.
		/// </summary>
		protected float TickShare
		{
			get { return Duration > 0f ? Mathf.Min(1f, Mathf.Max(Period, 0.02f) / Duration) : 1f; }
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnTick()
		{
		}

		protected virtual void OnEnd()
		{
		}
	}
}
