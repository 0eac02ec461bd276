/*
 * Shows a panel with a dump button while the chosen owner's chosen resource has a surplus. Each
 * Update gets the resource through PerFrameCache, optionally calls DistributeSurplus(false), and
 * then shows the panel only when Surplus is above zero. Clicking the button calls
 * DistributeSurplus(true).
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class DumpExcessResourcePanel : UnityEngine.MonoBehaviour 
	{
		public enum ResourceType
		{
			None,
			Fuel,
			Organics,
			Explosives,
			Exotics,
			Synthetics,
			Metals
		}

		public ResourceType type;
		public Ownership.Owner owner;
		public bool autoDistributeExcess = false;
		public GameObject panel;
		public Button dumpExcessButton;

		/// <summary>
		/// The listener is added on enable and removed on disable, so enabling the panel again does
		/// not add a second handler.
		/// </summary>
		void OnEnable()
		{
			dumpExcessButton.onClick.AddListener(DumpExcessClicked);
		}

		void OnDisable()
		{
			dumpExcessButton.onClick.RemoveListener(DumpExcessClicked);
		}

		void Update()
		{
			bool shouldBeVisible = false;
			PlayerResource resource = GetPlayerResource();
			if (resource != null)
			{
				if (autoDistributeExcess)
				{
					// Runs before the Surplus check, so visibility reflects what is left after
					// redistribution.
					resource.DistributeSurplus(false);
				}

				// is it only visible if distributing surplus puts more in it, or always, so player sees the full bar
				if (resource.Surplus > 0)
				{
					shouldBeVisible = true;
				}
			}

			if (panel.activeSelf != shouldBeVisible)
			{
				panel.SetActive(shouldBeVisible);
			}
		}

		void DumpExcessClicked()
		{
			PlayerResource playerResource = GetPlayerResource();
			if (playerResource != null)
			{
				playerResource.DistributeSurplus(true);
			}
		}

		PlayerResource GetPlayerResource()
		{
			PlayerData player = PerFrameCache.FindPlayerData(owner);
			if (player == null)
			{
				return null;
			}

			// None, or any value without a case, returns null and keeps the panel hidden.
			switch (type)
			{
				case ResourceType.Fuel:			return player.Fuel;
				case ResourceType.Organics:		return player.Organics;
				case ResourceType.Explosives: 	return player.Explosives;
				case ResourceType.Exotics: 		return player.Exotics;
				case ResourceType.Synthetics: 	return player.Synthetics;
				case ResourceType.Metals: 		return player.Metals;
				default: 						return null;
			}
		}
	}
}
