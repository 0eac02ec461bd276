/*
 * Attack outcomes: hit, miss, hull hit or double-damage critical; None is the default.
 */
namespace SOLRETOR.PlaymakerAction
{
	public enum DecidedResult
	{
		None,
		Hit,
		Miss,
		HullHit,
		CritHitDoubleDamage
	}
}
