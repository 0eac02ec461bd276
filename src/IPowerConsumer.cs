/*
 * Power draw, priority and request flag, with a settable powered state.
 */
namespace SOLRETOR {
    public interface IPowerConsumer {
		int PowerConsumed {get;}
		int PowerPriority {get;}
        bool RequestsPower {get;}
        bool IsPowered {get;set;}
    }
}
