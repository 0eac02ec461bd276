/*
 * Contract for objects that expose a parameterless Init call.
 */
namespace SOLRETOR {
    public interface IAutoInit {
        void Init();
    }
}
