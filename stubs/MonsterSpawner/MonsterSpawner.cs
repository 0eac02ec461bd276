// Stand-in for the distribution demo's MonsterSpawner: counts the monsters that are alive.
using UnityEngine;

public class MonsterSpawner : MonoBehaviour {
	public int monsterCount;

	// A monster of this spawner has died.
	public void RemoveMonster() { monsterCount--; }
}
