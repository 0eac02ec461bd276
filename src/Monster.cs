/*
 * Adds frame time each frame and, once SecondsToLive is reached, calls RemoveMonster on the
 * scene's MonsterSpawner and destroys its own object.
 */
using UnityEngine;

public class Monster : MonoBehaviour {
	public float SecondsToLive = 3.0f;
	float lifetime = 0.0f;
	// Update is called once per frame
	void Update () {
		lifetime += Time.deltaTime;
		if(lifetime >= SecondsToLive){
			MonsterSpawner ms = (MonsterSpawner)Object.FindObjectOfType(typeof(MonsterSpawner));
			ms.RemoveMonster();
			Destroy(this.gameObject);
		}

	}
}
