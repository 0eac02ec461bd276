/*
 * Drives a module's status overlay: icons for missing crew, power or explosives, and a reload bar
 * with a READY label. Update runs UpdateData only when a parent module with an FSM is found.
 * UpdateData hides the whole overlay unless a camera tagged "Internal view camera" exists. That
 * check is cached in static fields per frame, so every overlay shares a single tag search each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
	public class StatusIconsAndBar : MonoBehaviourExtended
	{
		public GameObject gameObjectToShow;
		public GameObject lacksPowerIcon;
		public GameObject lacksCrewIcon;
		public GameObject lacksAmmoIcon;
		public Image bar;
		public GameObject onelineBox;
		public Text oneline;

		ModuleData Module { get { return GetCachedComponentInParent<ModuleData>(); } }
		PlayMakerFSM ModuleFsm { get { return Module != null ? Module.Fsm : null; } }

		void Update()
		{
			if (ModuleFsm != null)
			{
				UpdateData();
			}
		}

		static int lastFrame;
		static bool cachedIsInternalView;
		static bool IsInternalView()
		{
			if (lastFrame != Time.frameCount)
			{
				cachedIsInternalView = GameObject.FindGameObjectWithTag("Internal view camera") != null;
				lastFrame = Time.frameCount;
			}
			return cachedIsInternalView;
		}

		void UpdateData()
		{
			bool active = IsInternalView();
			gameObjectToShow.SetActive(active);

			if (!active)
			{
				return;
			}

			bool lacksCrew = Module != null && !Module.EnoughOps;
			lacksCrewIcon.SetActive(lacksCrew);

			bool lacksPower = Module != null && !Module.IsPowered;
			lacksPowerIcon.SetActive(lacksPower);

			bool lacksAmmo = Module != null && !Module.EnoughExplosives;
			lacksAmmoIcon.SetActive(lacksAmmo);

			// The bar shows only while the FSM's active state name contains "Load". Its fill is 1
			// minus ReadyPoints/ReadyPointsPerReload, so 25 of 100 gives 0.75. READY appears only
			// when the bar is full and none of the three icons is showing.
			if (ModuleFsm.ActiveStateName.Contains("Load"))
			{
				if (!bar.gameObject.activeSelf)
				{
					bar.gameObject.SetActive(true);
				}

				float readyPoints = Module.ReadyPoints;
				float readyPointsPerReload = Module.ReadyPointsPerReload;

				float newBarFill = 1f - readyPoints / readyPointsPerReload;
				bar.fillAmount = newBarFill;

				if (bar.fillAmount >= 1f && !lacksCrew && !lacksAmmo && !lacksPower)
				{
					if (!bar.gameObject.activeSelf)
					{
						bar.gameObject.SetActive(true);
					}

					oneline.text = "READY";
					oneline.enabled = true;
				}
				else
				{
					oneline.enabled = false;
				}
			}
			else
			{
				if (bar.gameObject.activeSelf)
				{
					bar.gameObject.SetActive(false);
				}
			}
		}
	}
}
