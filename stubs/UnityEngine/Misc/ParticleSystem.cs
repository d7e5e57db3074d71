// Stand-in for UnityEngine.ParticleSystem: keeps the colour-over-lifetime settings; emits and draws nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool colorOverLifetimeEnabled;
		MinMaxGradient colorOverLifetimeColor;

		/// <summary>A handle on this system's colour-over-lifetime settings: setting its values changes the system.</summary>
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

		/// <summary>Starts emitting: no particles exist here, so nothing changes.</summary>
		public void Play(bool withChildren = true) { }

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem system;

			internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }

			public bool enabled {
				get { return system.colorOverLifetimeEnabled; }
				set { system.colorOverLifetimeEnabled = value; }
			}
			public MinMaxGradient color {
				get { return system.colorOverLifetimeColor; }
				set { system.colorOverLifetimeColor = value; }
			}
		}

		public struct MinMaxGradient
		{
			public Gradient gradient { get; set; }

			public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }

			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}
	}
}
