using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The aggression a listener builds from the sounds it heard: a list of remembered sounds kept
/// sorted by the time each is forgotten. agressionLevel is the sum of the points still remembered.
/// </summary>
public class AgressionLevelSList
{
	private struct Memory
	{
		public float ForgetTime;
		public float Points;
	}

	/// <summary>
	/// The distance at which a sound's points fall to zero; 0 keeps the points whatever the distance.
	/// </summary>
	public float maxMagnitude;

	private Transform owner;
	private float sqrHearingRange;
	private float memoryModifier;
	private List<Memory> memories = new List<Memory>();

	public AgressionLevelSList(Transform owner, float sqrHearingRange, float memoryModifier)
	{
		this.owner = owner;
		this.sqrHearingRange = sqrHearingRange;
		this.memoryModifier = memoryModifier;
	}

	public float agressionLevel
	{
		get
		{
			float now = Time.time;
			int forgotten = 0;
			while (forgotten < memories.Count && memories[forgotten].ForgetTime <= now)
			{
				forgotten++;
			}
			memories.RemoveRange(0, forgotten);

			float level = 0f;
			for (int i = 0; i < memories.Count; i++)
			{
				level += memories[i].Points;
			}
			return level;
		}
	}

	/// <summary>
	/// Remembers a sound made within the hearing range. With bWithinSoundRange the sound must also
	/// carry that far: its own range times hearingModifier.
	/// </summary>
	public void HearSound(HeardSoundData data, float hearingModifier, bool bWithinSoundRange)
	{
		float sqrDistance = (data.SoundPosition - owner.position).sqrMagnitude;
		float soundRange = data.SoundHearingRange * hearingModifier;
		if (sqrDistance > sqrHearingRange || bWithinSoundRange && sqrDistance > soundRange * soundRange)
		{
			return;
		}

		float points = data.AggresionPoints;
		if (maxMagnitude > 0f)
		{
			points *= 1f - Mathf.Clamp01(Mathf.Sqrt(sqrDistance) / maxMagnitude);
		}

		Memory memory = new Memory { ForgetTime = data.SoundTime + data.SoundMemoryTime * memoryModifier, Points = points };
		int index = memories.Count;
		while (index > 0 && memories[index - 1].ForgetTime > memory.ForgetTime)
		{
			index--;
		}
		memories.Insert(index, memory);
	}

	public void ForgetAllSounds()
	{
		memories.Clear();
	}
}
