/*
 * Debug key handlers. C instantiates the ship prefab and logs how long that took. D lowers Health
 * by one on every Module-tagged object that has ModuleData. R toggles the health of modules whose
 * names contain "eactor".
 */
using UnityEngine;
using System.Diagnostics;

namespace SOLRETOR.Temp
{
	public class IntViewTest : MonoBehaviour
	{
	public Ship shipPrefab;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.C))
		{
			// Only the Instantiate call is timed, so the log shows the cost of creating the ship
			// copy.
			Stopwatch sw = new Stopwatch();
			sw.Start();
			Instantiate<Ship>(shipPrefab);
			sw.Stop();
			UnityEngine.Debug.Log("Took " + sw.ElapsedMilliseconds);
		}
			
		if (Input.GetKeyDown(KeyCode.D))
		{
			GameObject[] modules = GameObject.FindGameObjectsWithTag("Module");
			foreach (GameObject module in modules)
			{
				ModuleData mod = module.GetComponent<ModuleData>();
				if (mod != null)
					mod.Health -= 1;
			}
		}

		if (Input.GetKeyDown(KeyCode.R))
		{
			GameObject[] modules = GameObject.FindGameObjectsWithTag("Module");
			foreach (GameObject module in modules)
			{
				if (module.name.Contains("eactor"))
				{
					ModuleData mod = module.GetComponent<ModuleData>();
					if (mod != null)
						mod.Health = mod.Health == mod.MaxHealth ? mod.MaxHealth - 1 : mod.MaxHealth;
				}
			}
		}
	}
	}
}
