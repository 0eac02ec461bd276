// Stand-in for the state-machine plug-in's variables: typed named values, arrays, enums and the per-machine/global sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker {
	public enum VariableType { Unknown = -1, Float, Int, Bool, GameObject, String, Vector2, Vector3, Color, Rect, Material, Texture, Quaternion, Object, Array, Enum }

	// A value that may stand for a named variable; "None" is a variable slot left empty.
	[Serializable]
	public abstract class NamedVariable {
		public string Name = "";
		public bool UseVariable;
		public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
		public abstract VariableType VariableType { get; }
		public abstract object RawValue { get; set; }
		public override string ToString() { return RawValue == null ? "None" : RawValue.ToString(); }
	}

	[Serializable]
	public abstract class TypedVariable<T> : NamedVariable {
		[SerializeField] T value;
		public virtual T Value { get { return value; } set { this.value = value; } }
		public override object RawValue { get { return Value; } set { Value = (T)value; } }
	}

	[Serializable] public class FsmFloat : TypedVariable<float> {
		public FsmFloat() { }
		public FsmFloat(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Float; } }
		public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; }
	}
	[Serializable] public class FsmInt : TypedVariable<int> {
		public FsmInt() { }
		public FsmInt(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Int; } }
		public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; }
	}
	[Serializable] public class FsmBool : TypedVariable<bool> {
		public FsmBool() { }
		public FsmBool(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Bool; } }
		public static implicit operator FsmBool(bool v) { return new FsmBool { Value = v }; }
	}
	[Serializable] public class FsmString : TypedVariable<string> {
		public FsmString() { Value = ""; }
		public FsmString(string name) : this() { Name = name; }
		public override VariableType VariableType { get { return VariableType.String; } }
		public static implicit operator FsmString(string v) { return new FsmString { Value = v }; }
	}
	[Serializable] public class FsmGameObject : TypedVariable<GameObject> {
		public FsmGameObject() { }
		public FsmGameObject(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.GameObject; } }
		public static implicit operator FsmGameObject(GameObject v) { return new FsmGameObject { Value = v }; }
	}
	[Serializable] public class FsmVector2 : TypedVariable<Vector2> {
		public FsmVector2() { }
		public FsmVector2(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Vector2; } }
		public static implicit operator FsmVector2(Vector2 v) { return new FsmVector2 { Value = v }; }
	}
	[Serializable] public class FsmVector3 : TypedVariable<Vector3> {
		public FsmVector3() { }
		public FsmVector3(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Vector3; } }
		public static implicit operator FsmVector3(Vector3 v) { return new FsmVector3 { Value = v }; }
	}
	[Serializable] public class FsmColor : TypedVariable<Color> {
		public FsmColor() { }
		public FsmColor(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Color; } }
		public static implicit operator FsmColor(Color v) { return new FsmColor { Value = v }; }
	}
	[Serializable] public class FsmQuaternion : TypedVariable<Quaternion> {
		public FsmQuaternion() { Value = Quaternion.identity; }
		public FsmQuaternion(string name) : this() { Name = name; }
		public override VariableType VariableType { get { return VariableType.Quaternion; } }
		public static implicit operator FsmQuaternion(Quaternion v) { return new FsmQuaternion { Value = v }; }
	}
	[Serializable] public class FsmTexture : TypedVariable<Texture> {
		public FsmTexture() { }
		public FsmTexture(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Texture; } }
		public static implicit operator FsmTexture(Texture v) { return new FsmTexture { Value = v }; }
	}

	// Any engine object; ObjectType is the type the slot expects (from [ObjectType] when not set).
	[Serializable] public class FsmObject : TypedVariable<Object> {
		public Type ObjectType = typeof(Object);
		public FsmObject() { }
		public FsmObject(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Object; } }
		public static implicit operator FsmObject(Object v) { return new FsmObject { Value = v }; }
	}

	// An enum value of EnumType; unset, it reads as that type's zero value.
	[Serializable] public class FsmEnum : TypedVariable<Enum> {
		public Type EnumType;
		public FsmEnum() { }
		public FsmEnum(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Enum; } }
		public override Enum Value {
			get { return base.Value == null && EnumType != null ? (Enum)Enum.ToObject(EnumType, 0) : base.Value; }
			set { base.Value = value; if (value != null) EnumType = value.GetType(); }
		}
		public static implicit operator FsmEnum(Enum v) { return new FsmEnum { Value = v }; }
	}

	// An array of values of one element type.
	[Serializable] public class FsmArray : NamedVariable {
		public VariableType ElementType = VariableType.Unknown;
		public Type ObjectType = typeof(Object);
		public object[] Values = new object[0];
		public FsmArray() { }
		public FsmArray(string name) { Name = name; }
		public override VariableType VariableType { get { return VariableType.Array; } }
		public override object RawValue { get { return Values; } set { Values = (object[])value; } }
		public int Length { get { return Values == null ? 0 : Values.Length; } }
		public object Get(int i) { return Values[i]; }
		public void Set(int i, object v) { Values[i] = v; }
		public void Resize(int n) { var a = new object[n]; if (Values != null) Array.Copy(Values, a, Math.Min(n, Values.Length)); Values = a; }
		public void CopyValues(FsmArray source) { Values = source.Values == null ? null : (object[])source.Values.Clone(); }
		public float[] floatValues { get { return Typed<float>(); } }
		public int[] intValues { get { return Typed<int>(); } }
		public string[] stringValues { get { return Typed<string>(); } }
		T[] Typed<T>() { return Array.ConvertAll(Values, v => (T)v); }
		public override string ToString() { return "Array[" + Length + "]"; }
	}

	// The variables of one machine (or the global set), looked up by name and type.
	[Serializable]
	public class FsmVariables {
		[SerializeField] List<NamedVariable> all = new List<NamedVariable>();

		public static FsmVariables GlobalVariables { get { return PlayMakerGlobals.Instance.Variables; } }

		internal void Add(NamedVariable v) { all.Add(v); }
		T[] Of<T>() where T : NamedVariable { return all.Where(v => v.GetType() == typeof(T)).Cast<T>().ToArray(); }
		void Put<T>(T[] vs) where T : NamedVariable { all.RemoveAll(v => v.GetType() == typeof(T)); all.AddRange(vs); }
		T Find<T>(string name) where T : NamedVariable { return (T)all.FirstOrDefault(v => v.GetType() == typeof(T) && v.Name == name); }
		T Get<T>(string name) where T : NamedVariable, new() { return Find<T>(name) ?? new T { Name = name }; }

		public NamedVariable[] GetAllNamedVariables() { return all.ToArray(); }
		public NamedVariable[] GetNamedVariables(VariableType type) { return all.Where(v => v.VariableType == type).ToArray(); }
		public NamedVariable FindVariable(string name) { return all.FirstOrDefault(v => v.Name == name); }
		public NamedVariable GetVariable(string name) { return FindVariable(name); }

		public FsmFloat[] FloatVariables { get { return Of<FsmFloat>(); } set { Put(value); } }
		public FsmInt[] IntVariables { get { return Of<FsmInt>(); } set { Put(value); } }
		public FsmBool[] BoolVariables { get { return Of<FsmBool>(); } set { Put(value); } }
		public FsmString[] StringVariables { get { return Of<FsmString>(); } set { Put(value); } }
		public FsmGameObject[] GameObjectVariables { get { return Of<FsmGameObject>(); } set { Put(value); } }
		public FsmObject[] ObjectVariables { get { return Of<FsmObject>(); } set { Put(value); } }
		public FsmVector2[] Vector2Variables { get { return Of<FsmVector2>(); } set { Put(value); } }
		public FsmVector3[] Vector3Variables { get { return Of<FsmVector3>(); } set { Put(value); } }
		public FsmColor[] ColorVariables { get { return Of<FsmColor>(); } set { Put(value); } }
		public FsmQuaternion[] QuaternionVariables { get { return Of<FsmQuaternion>(); } set { Put(value); } }
		public FsmTexture[] TextureVariables { get { return Of<FsmTexture>(); } set { Put(value); } }
		public FsmEnum[] EnumVariables { get { return Of<FsmEnum>(); } set { Put(value); } }
		public FsmArray[] ArrayVariables { get { return Of<FsmArray>(); } set { Put(value); } }

		// Get... answers a new variable of that name when missing (not added: a write to it is lost); Find... answers null.
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
		public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
		public FsmVector2 GetFsmVector2(string name) { return Get<FsmVector2>(name); }
		public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
		public FsmColor GetFsmColor(string name) { return Get<FsmColor>(name); }
		public FsmQuaternion GetFsmQuaternion(string name) { return Get<FsmQuaternion>(name); }
		public FsmTexture GetFsmTexture(string name) { return Get<FsmTexture>(name); }
		public FsmEnum GetFsmEnum(string name) { return Get<FsmEnum>(name); }
		public FsmArray GetFsmArray(string name) { return Get<FsmArray>(name); }

		public FsmFloat FindFsmFloat(string name) { return Find<FsmFloat>(name); }
		public FsmInt FindFsmInt(string name) { return Find<FsmInt>(name); }
		public FsmBool FindFsmBool(string name) { return Find<FsmBool>(name); }
		public FsmString FindFsmString(string name) { return Find<FsmString>(name); }
		public FsmGameObject FindFsmGameObject(string name) { return Find<FsmGameObject>(name); }
		public FsmObject FindFsmObject(string name) { return Find<FsmObject>(name); }
		public FsmVector2 FindFsmVector2(string name) { return Find<FsmVector2>(name); }
		public FsmVector3 FindFsmVector3(string name) { return Find<FsmVector3>(name); }
		public FsmColor FindFsmColor(string name) { return Find<FsmColor>(name); }
		public FsmQuaternion FindFsmQuaternion(string name) { return Find<FsmQuaternion>(name); }
		public FsmEnum FindFsmEnum(string name) { return Find<FsmEnum>(name); }
		public FsmArray FindFsmArray(string name) { return Find<FsmArray>(name); }
	}

	// Holds the global variables (the plug-in keeps them in a project asset).
	public class PlayMakerGlobals {
		/// <summary>
		/// In this stub, Instance is a plain static field holding a new object, and the host's
		/// ResetFsm swaps in a fresh one, which drops every global variable. In the plug-in,
		/// PlayMakerGlobals is a ScriptableObject, and its Instance is loaded from the project's
		/// resources.
		/// </summary>
		public static PlayMakerGlobals Instance = new PlayMakerGlobals();
		public FsmVariables Variables = new FsmVariables();
	}
}
