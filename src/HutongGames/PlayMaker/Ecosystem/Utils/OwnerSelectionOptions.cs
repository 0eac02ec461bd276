/*
 * Picks the target: the owner itself or a specified GameObject.
 */
namespace HutongGames.PlayMaker.Ecosystem.Utils
{
	public enum OwnerSelectionOptions
	{
		Owner,
		SpecifyGameObject,
	}
}
