/*
 * Aligns the shop's crew, fuel and organics connector transforms with the matching ship
 * connectors, found by tag, each time this object is enabled.
 */
using UnityEngine;

namespace SOLRETOR {
public class ShopForeground : MonoBehaviour {
	public GameObject fuelGO;
	public GameObject organicsGO;
	public GameObject explosivesGO;
	public GameObject exoticsGO;
	public GameObject syntheticsGO;
	public GameObject metalsGO;
	public GameObject repairGO;
	public GameObject crewGO;
	public GameObject moduleGO;
	public GameObject fighterGO;
	public GameObject nukeGO;
	public Transform crewConnector;
	public Transform fuelConnector;
	public Transform organicsConnector;

	/// <summary>
	/// This runs on every enable, so the connectors copy both the position and the rotation the
	/// ship connectors have at that moment. A tag with no object in the scene leaves its connector
	/// where it was.
	/// </summary>
	void OnEnable() {
		var connector = GameObject.FindGameObjectWithTag("Ship universal connector");
		var fuelConn = GameObject.FindGameObjectWithTag("Ship fuel connector");
		var orgConn = GameObject.FindGameObjectWithTag("Ship organics connector");
		if (connector!=null) {
			crewConnector.position = connector.transform.position;
			crewConnector.rotation = connector.transform.rotation;
		}
		if (fuelConn!=null) {
			fuelConnector.position = fuelConn.transform.position;
			fuelConnector.rotation = fuelConn.transform.rotation;
		}
		if (orgConn!=null) {
			organicsConnector.position = orgConn.transform.position;
			organicsConnector.rotation = orgConn.transform.rotation;
		}
	}
}
}
