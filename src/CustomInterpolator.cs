/*
 * Produces a float that moves from StartValue to TargetValue over Duration seconds, either
 * linearly or shaped by an AnimationCurve whose first and last keys set the start, target and
 * duration. Elapsed time comes from server time or from Unity's Time.time, chosen at construction.
 * Minimum-value start markers mean "not started". Callers call Start, then poll GetValue, which
 * snaps to the target and clears the active flag at the end. Pause and Resume move the start time
 * back by the time already elapsed, so the value does not jump.
 */
using System;
using UnityEngine;
using Shared;


public class CustomInterpolator
{
	public float StartValue;
	public float TargetValue;
	public float Duration;

	public CustomInterpolator( AnimationCurve curve, bool bUseRealTime = true )
	{
		this.bUseRealTime = bUseRealTime;
		SetCurve( curve );
	}

	public CustomInterpolator( float duration, float startValue, float targetValue, bool bUseRealTime = true )
	{
		this.bUseRealTime = bUseRealTime;
		StartValue = startValue;
		TargetValue = targetValue;
		Duration = duration;
	}

	public bool IsActive
	{
		get
		{
			// The getter combines several conditions, while the setter writes only the raw flag.
			// Without a curve, reaching the target also ends activity.
			return bActive && !bPaused && Duration > 0 && hasStarted() && ( curve != null || !IsTargetReached );
		}

		set
		{
			bActive = value;
		}
	}

	private bool hasStarted()
	{
		// The minimum values are sentinels that Stop and Finish write back.
		return bUseRealTime ? StartTime > DateTime.MinValue : startTime > float.MinValue;
	}

	public float TimePassed
	{
		get
		{
			return bUseRealTime ? ( float )ServerTime.S.DateTime.Subtract( StartTime ).TotalSeconds : Time.time - startTime;
		}
	}

	private bool IsTargetReached
	{
		get
		{
			if ( curve != null )
			{
				UnityEngine.Debug.LogError( "Logic error! The property IsTargetReached is incompatible with animation curve..." );
				return false;
			}
			else return ( TargetValue >= StartValue && Value >= TargetValue ) || ( TargetValue < StartValue && Value <= TargetValue );
		}
	}

	public void SetCurve( AnimationCurve curve, bool bCheckCurve = true )
	{
		// An empty curve is rejected, and the previous curve and values are kept.
		if ( curve.length == 0 )
		{
			UnityEngine.Debug.LogError( "Invalid animation curve, interpolation will not work properly!" );
			return;
		}

		this.curve = curve;
		StartValue = curve[ 0 ].value;
		TargetValue = curve[ curve.length - 1 ].value;
		// For example, keys (0.5s, 0.2) and (2.5s, 1.0) give a start of 0.2, a target of 1.0 and a
		// duration of 2.
		Duration = curve[ curve.length - 1 ].time - curve[ 0 ].time;

		if ( bCheckCurve && !isValidFactorValue( StartValue ) )
		{
			UnityEngine.Debug.LogError( "Invalid animation curve - invalid start value! It should be in range [0, 1]!" );
		}

		if ( bCheckCurve && !isValidFactorValue( TargetValue ) )
		{
			UnityEngine.Debug.LogError( "Invalid animation curve - invalid target value! It should be in range [0, 1]!" );
		}
	}

	private bool isValidFactorValue( float value )
	{
		// The tolerance accepts values such as 1.00005 that are just outside 0 to 1.
		float eps = 1e-4f;
		return value >= 0.0f - eps && value <= 1.0f + eps;
	}

	public void Start()
	{
		if ( bUseRealTime )
		{
			StartTime = ServerTime.S.DateTime;
		}
		else
		{
			startTime = Time.time;
		}
		IsActive = true;
		bPaused = false;
		Value = StartValue;
	}

	public void Stop()
	{
		if ( bUseRealTime )
		{
			StartTime = DateTime.MinValue;
		}
		else
		{
			startTime = float.MinValue;
		}
		IsActive = false;
		Value = 0;
	}

	public void Finish()
	{
		if ( bUseRealTime )
		{
			StartTime = DateTime.MinValue;
		}
		else
		{
			startTime = float.MinValue;
		}
		// Unlike Stop, Finish leaves the active flag untouched. IsActive still reads false because
		// hasStarted fails.
		Value = TargetValue;
	}

	public void Pause()
	{
		if ( IsActive )
		{
			bPaused = true;
			if ( bUseRealTime )
			{
				// Resume subtracts this elapsed time from the current time to rebuild the start
				// time.
				timePassedBeforePause = ServerTime.S.DateTime.Subtract( StartTime ).TotalSeconds;
			}
			else
			{
				timePassedBeforePause = Time.time - startTime;
			}
		}
	}

	public void Resume()
	{
		if ( bPaused )
		{
			bPaused = false;
			if ( bUseRealTime )
			{
				StartTime = ServerTime.S.DateTime.AddSeconds( -timePassedBeforePause );
			}
			else
			{
				startTime = Time.time - ( float )timePassedBeforePause;
			}
		}
	}

	public float GetValue( float timeDelta = 0.0f )
	{
		float time = TimePassed;
		if ( curve != null )
		{
			// The curve is sampled at the fraction of the duration, 0 to 1, and not at the key
			// times.
			time = Mathf.Clamp01( ( time + timeDelta ) / Duration );
			if ( TargetValue == StartValue ) // circle
			{
				Value = StartValue + curve.Evaluate( time );
			}
			else
			{
				// For example, a start of 0, a target of 10 and a curve output of 0.5 give 5. When
				// start equals target, the curve output is added as an offset instead.
				Value = StartValue + curve.Evaluate( time ) * ( TargetValue - StartValue );
			}
		}
		else
		{
			// For example, a start of 2, a target of 8, a duration of 3 and 1.5 seconds elapsed
			// give 2 + 1.5 × 2 = 5.
			Value = StartValue + ( time + timeDelta ) * ( ( TargetValue - StartValue ) / Duration );
		}

		// In the curve branch, time was normalized to 0 to 1. In the linear branch, it is still in
		// seconds.
		if ( ( curve == null && ( IsTargetReached || time > Duration ) ) || ( curve != null && time >= 1.0f ) )
		{
			Value = TargetValue;
			IsActive = false;
		}
		return Value;
	}

	private AnimationCurve curve;
	/// <summary>
	/// There is one start marker per time source, and bUseRealTime picks which one is used.
	/// </summary>
	private float startTime = float.MinValue;
	private DateTime StartTime = DateTime.MinValue;
	private bool bUseRealTime = true;
	private double timePassedBeforePause = 0;
	private float Value;
	private bool bActive;
	private bool bPaused;
}
