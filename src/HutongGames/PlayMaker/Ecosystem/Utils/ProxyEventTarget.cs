/*
 * Where an event goes: owner, a GameObject, broadcast, or FSM component.
 */
namespace HutongGames.PlayMaker.Ecosystem.Utils
{
	public enum ProxyEventTarget
	{
		Owner,
		GameObject,
		BroadCastAll,
		FsmComponent
	}
}
