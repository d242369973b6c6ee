// Stand-in for UnityEngine's audio and Animator: sources and animators keep their state and timing; no sound is played.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>A blank clip lasts one second.</summary>
		public float length { get; internal set; } = 1f;
		/// <summary>
		/// A fixed 44100 Hz and 1 channel in this stub, while Unity reports each clip's own values.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int channels { get { return 1; } }
		public int samples { get { return (int)(length * frequency); } }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public bool ignoreListenerVolume;

		float startedAt = -1f;
		bool paused;

		/// <summary>Playing from Play until Stop, or until the clip's length has passed when not looping.</summary>
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || paused || clip == null)
					return false;
				return loop || Time.time - startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
			}
		}

		public float time { get { return isPlaying ? Time.time - startedAt : 0f; } }

		public void Play() { startedAt = Time.time; paused = false; }
		/// <summary>
		/// The delay is ignored, so the sound starts at once, while Unity waits that many samples
		/// at 44.1 kHz.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { startedAt = Time.time + delay; paused = false; }
		public void Stop() { startedAt = -1f; }
		public void Pause() { paused = true; }
		/// <summary>
		/// Does nothing in this stub, while Unity plays the clip once at the source.
		/// </summary>
		public void PlayOneShot(AudioClip oneShotClip) { }
		public void PlayOneShot(AudioClip oneShotClip, float volumeScale) { }

		/// <summary>A temporary source at the point that goes away when the clip ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length);
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly HashSet<int> triggers = new HashSet<int>();
		int stateHash;
		float stateStart;

		public float speed = 1f;
		public bool applyRootMotion;

		/// <summary>A stable number per name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
					hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(StringToHash(name), out v) ? v : 0f; }
		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		/// <summary>A bool parameter, or whether a trigger parameter is set (as Unity answers for a trigger).</summary>
		public bool GetBool(string name) { bool v; int id = StringToHash(name); return bools.TryGetValue(id, out v) && v || triggers.Contains(id); }
		/// <summary>
		/// Nothing consumes a trigger here: it stays set until ResetTrigger, while in Unity a
		/// transition that fires on it clears it.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); }
		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }

		public void Play(string stateName) { Play(StringToHash(stateName)); }
		public void Play(int stateNameHash) { stateHash = stateNameHash; stateStart = Time.time; }
		/// <summary>
		/// The transition duration is ignored, so the state switches at once, while Unity blends
		/// into it over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

		/// <summary>The state last played, one second long.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = stateHash, length = 1f, normalizedTime = (Time.time - stateStart) * speed };
		}
	}
}
