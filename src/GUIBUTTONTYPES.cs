/*
 * Button actions, with NotSet as the zero default for unassigned buttons.
 */
using UnityEngine;

public enum GUIButtonTypes{
	NotSet,
	UpgradeTurret,
	ChangeCamera,
	ChangeTurret,
	ToggleAutofiring,
	LaserBeamsDemo,
	TowerDefenseDemo,
	MainMenu
}
