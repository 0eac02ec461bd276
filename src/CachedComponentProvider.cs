namespace SOLRETOR
{
    /// <summary>
    /// A concrete subclass of MonoBehaviourExtended with no members of its own, so it can be
    /// attached as a component.
    /// </summary>
    public class CachedComponentProvider : MonoBehaviourExtended
    {
    }
}
