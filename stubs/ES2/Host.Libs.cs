// The host API's reset for the library stand-ins: the noise permutation table back to its default.
namespace StandIns {
	public static partial class Host {
		static partial void ResetLibs() { SimplexNoise.Noise.perm = SimplexNoise.Noise.DefaultPerm(); }
	}
}
