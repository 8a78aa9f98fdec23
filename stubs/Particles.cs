// Stand-in for the engine's ParticleSystem: it keeps its playing state only; no particle is made.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[System.NonSerialized] bool playing = true;

		public bool IsAlive(bool withChildren)
		{
			foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
				if (ps.playing) return true;
			return false;
		}
		public void Stop(bool withChildren)
		{
			foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
				ps.playing = false;
		}
	}
}
