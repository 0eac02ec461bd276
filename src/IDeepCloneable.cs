/// <summary>
/// Contract for producing a deep copy, returned as an untyped object.
/// </summary>
public interface IDeepCloneable {
    object DeepClone();
}
