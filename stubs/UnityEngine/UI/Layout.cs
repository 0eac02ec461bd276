// Stand-in for the engine's UI layout components: settings as data; layout is not computed.
namespace UnityEngine.UI {
	public class LayoutElement : EventSystems.UIBehaviour { }
	public abstract class LayoutGroup : EventSystems.UIBehaviour { }
	public class VerticalLayoutGroup : LayoutGroup { }
	public class GridLayoutGroup : LayoutGroup {
		public int constraintCount = 2;
	}

	public static class LayoutRebuilder {
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
