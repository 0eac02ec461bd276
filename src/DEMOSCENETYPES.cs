/*
 * Names the demo scenes: a main menu and two demos.
 */
using UnityEngine;

public enum DemoSceneTypes{
	MainMenu,
	TowerDefenseDemo,
	LaserBeamsDemo
}
