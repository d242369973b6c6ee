// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode (curve evaluation only).
using System;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1,
	}

	/// <summary>
	/// Unity's Keyframe also carries weighted-tangent fields (inWeight, outWeight, weightedMode),
	/// which this stub lacks, so Evaluate never weights a tangent.
	/// </summary>
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			SetKeys(keys);
		}

		public AnimationCurve() : this(new Keyframe[0]) { }

		void SetKeys(Keyframe[] keys)
		{
			m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
			// Stable insertion sort by time.
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe k = m_Keys[i];
				int j = i - 1;
				while (j >= 0 && m_Keys[j].time > k.time)
				{
					m_Keys[j + 1] = m_Keys[j];
					j--;
				}
				m_Keys[j + 1] = k;
			}
		}

		// A copy, as in Unity: changing the returned array does not change the curve.
		public Keyframe[] keys
		{
			get => (Keyframe[])m_Keys.Clone();
			set => SetKeys(value);
		}

		public int length => m_Keys.Length;

		public Keyframe this[int index] => m_Keys[index];

		// Index of the new key, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Length && m_Keys[i].time < key.time)
				i++;
			if (i < m_Keys.Length && m_Keys[i].time == key.time)
				return -1;
			Keyframe[] next = new Keyframe[m_Keys.Length + 1];
			Array.Copy(m_Keys, 0, next, 0, i);
			next[i] = key;
			Array.Copy(m_Keys, i, next, i + 1, m_Keys.Length - i);
			m_Keys = next;
			return i;
		}

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0)
				return 0f;
			if (n == 1)
				return m_Keys[0].value;
			float start = m_Keys[0].time, end = m_Keys[n - 1].time, span = end - start;
			if (time < start)
				time = Wrap(preWrapMode, time, start, span);
			else if (time > end)
				time = Wrap(postWrapMode, time, start, span);
			if (time <= start)
				return m_Keys[0].value;
			if (time >= end)
				return m_Keys[n - 1].value;

			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time)
				i++;
			return Hermite(m_Keys[i], m_Keys[i + 1], time);
		}

		static float Wrap(WrapMode mode, float time, float start, float span)
		{
			if (span <= 0f)
				return start;
			switch (mode)
			{
				case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
				default: return Mathf.Clamp(time, start, start + span); // Once, Clamp, ClampForever, Default
			}
		}

		// Cubic Hermite between two keys using k0's out tangent and k1's in tangent (value per unit time).
		static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			float m0 = k0.outTangent, m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
				return k0.value; // stepped
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
