/*
 * Power source that reports output, resets, and grants single power requests.
 */
namespace SOLRETOR {
    public interface IPowerProvider {
        void ResetPower();
		bool RequestOnePower ();
        int PowerProduced {get;}
    }
}
