// Host API part of the render stand-ins: Reset forgets the found shaders and the white texture.
namespace StandIns {
	public static partial class Host {
		static partial void ResetRender() {
			UnityEngine.Shader.found.Clear();
			UnityEngine.Texture2D.white = null;
		}
	}
}
