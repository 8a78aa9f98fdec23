// Stand-in for the engine's AudioSource: it keeps its state only; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float volumeField = 1f;
		[System.NonSerialized] bool playing;

		public float volume { get => volumeField; set => volumeField = System.Math.Clamp(value, 0f, 1f); }
		public float pitch { get; set; } = 1f;
		public bool isPlaying => playing;
		public void Play() => playing = true;
		public void Pause() => playing = false;
		public void Stop() => playing = false;
	}
}
