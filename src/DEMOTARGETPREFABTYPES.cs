/*
 * Names demo target prefabs; the capsule target is its only member.
 */
using UnityEngine;

public enum DemoTargetPrefabTypes{
	CapsuleTarget01
}
