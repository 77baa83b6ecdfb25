// Stand-in for the Unity engine (not the engine's code): AudioClip (a length, no samples) and
// AudioSource (clip, volume, loop and a play state whose time advances each frame while playing; a
// clip that does not loop stops at its end). Nothing is heard.
// For a host or a test: new AudioClip(name, lengthSeconds); a blank new AudioClip() lasts 1 second.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float clipLength = 1f;

		public AudioClip() { }

		public AudioClip(string name, float lengthSeconds)
		{
			this.name = name;
			clipLength = lengthSeconds;
		}

		public float length { get { return clipLength; } }

		internal override void CopyFrom(Object source, Cloner cloner) { clipLength = ((AudioClip)source).clipLength; }
	}

	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> playing = new List<AudioSource>();

		AudioClip sourceClip;
		float sourceVolume = 1f;
		float playTime;
		bool isOn;

		public bool loop;

		public AudioClip clip
		{
			get { return sourceClip; }
			set { sourceClip = value; }
		}

		public float volume
		{
			get { return sourceVolume; }
			set { sourceVolume = Mathf.Clamp01(value); }
		}

		public float time
		{
			get { return playTime; }
			set { playTime = value; }
		}

		public bool isPlaying { get { return isOn && !destroyed; } }

		// From the start when it was playing, else from where it was paused or set.
		public void Play()
		{
			if (sourceClip == null) return;
			if (isOn) playTime = 0;
			isOn = true;
			if (!playing.Contains(this)) playing.Add(this);
		}

		public void Pause() { isOn = false; }

		public void Stop()
		{
			isOn = false;
			playTime = 0;
		}

		// Real time: the engine's audio does not follow Time.timeScale.
		internal static void AdvanceAll(float seconds)
		{
			foreach (AudioSource s in playing.ToArray())
			{
				if (!s.isOn || s.destroyed || s.sourceClip == null || !s.enabled || !s.gameObject.activeInHierarchy)
				{
					if (!s.isOn || s.destroyed || s.sourceClip == null) playing.Remove(s);
					continue;
				}
				s.playTime += seconds;
				float length = s.sourceClip.length;
				if (s.playTime >= length)
				{
					if (s.loop && length > 0) s.playTime %= length;
					else
					{
						s.Stop();
						playing.Remove(s);
					}
				}
			}
		}

		internal static void ResetState() { playing.Clear(); }

		internal override void CopyFrom(Object source, Cloner cloner)
		{
			base.CopyFrom(source, cloner);
			AudioSource s = (AudioSource)source;
			sourceClip = (AudioClip)cloner.Map(s.sourceClip);
			sourceVolume = s.sourceVolume;
			loop = s.loop;
		}
	}
}
