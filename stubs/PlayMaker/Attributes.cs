// Stand-in for the state-machine plug-in's editor attributes and small enums; [ObjectType]/[ArrayEditor] also type the action's variables at start.
using System;

namespace HutongGames.PlayMaker {
	public enum ActionCategory { Effects, GameObject }
	public enum UIHint { None, TextArea, Comment, Variable, Layer, Tag, FsmName, FsmFloat, FsmGameObject }
	public enum MouseButton { Left, Right, Middle, None }
	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	public class ActionCategoryAttribute : Attribute {
		public readonly string Category;
		public ActionCategoryAttribute(string category) { Category = category; }
		public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
	}
	public class TooltipAttribute : Attribute {
		public readonly string Text;
		public TooltipAttribute(string text) { Text = text; }
	}
	public class UIHintAttribute : Attribute {
		public readonly UIHint Hint;
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}
	public class RequiredFieldAttribute : Attribute { }
	public class ObjectTypeAttribute : Attribute {
		public readonly Type ObjectType;
		public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
	}
	public class CheckForComponentAttribute : Attribute {
		public readonly Type Type0;
		public CheckForComponentAttribute(Type type0) { Type0 = type0; }
	}
	public class ArrayEditorAttribute : Attribute {
		public readonly VariableType VariableType;
		public ArrayEditorAttribute(VariableType variableType, string elementName = "", int fixedSize = 0, int minSize = 0, int maxSize = 65536) { VariableType = variableType; }
	}
	public class HasFloatSliderAttribute : Attribute {
		public HasFloatSliderAttribute(float minValue, float maxValue) { }
	}
}

// The files import this namespace but use nothing from it; an internal type makes it exist in the assembly.
namespace HutongGames.PlayMaker.Extensions { static class NamespaceMarker { } }
