// Stand-in for the engine's video player: a clip "plays" for its length on the game clock and then ends; no picture is made.
using System;

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public double length;
	}

	public class VideoPlayer : Behaviour
	{
		public VideoClip clip;
		[NonSerialized] Texture frame;
		[NonSerialized] bool playing;
		[NonSerialized] float start;

		public bool isPrepared => frame != null;
		public Texture texture => frame;
		public double time => isPlaying ? Time.time - start : 0;
		public bool isPlaying => playing && Time.time - start < clip.length;

		public void Prepare()
		{
			if (clip != null && frame == null) frame = new Texture();
		}
		public void Play()
		{
			if (isPlaying) return;
			Prepare();
			playing = clip != null;
			start = Time.time;
		}
	}
}
