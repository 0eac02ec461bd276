/*
 * Load-save contract that also reports whether the object can be saved.
 */
namespace SOLRETOR {
    public interface IPrimaryLoadSave : ILoadSave {
        bool IsSaveable { get; }
    }
}
