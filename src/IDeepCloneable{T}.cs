/// <summary>
/// Typed deep copy; new hides the base's object-returning DeepClone.
/// </summary>
public interface IDeepCloneable<T> : IDeepCloneable {
	new T DeepClone();
}
