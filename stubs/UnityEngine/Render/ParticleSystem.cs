// Stand-in for the engine's particle system: the emission switch and a count of emitted particles.
namespace UnityEngine {
	public class ParticleSystem : Component {
		bool emissionEnabled = true;

		public int particleCount { get; private set; }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Emit(EmitParams emitParams, int count) { particleCount += count; }

		// A view on the system: setting through a copy writes to the system.
		public struct EmissionModule {
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}

		public struct EmitParams {
			public Vector3 position { get; set; }
		}
	}
}
