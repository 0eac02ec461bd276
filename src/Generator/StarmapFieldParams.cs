/*
 * Inspector parameters for a starmap field: map width and height, transform scale, cover ratio,
 * gainyness and scale, plus three effect values clamped to -1..1.
 */
using UnityEngine;

namespace SOLRETOR.Generator
{
	public class StarmapFieldParams : MonoBehaviour
	{
		public int mapWidth = 1024;
		public int mapHeight = 1024;
		public float transformScale = 1;
		[Range(0,1)]
		public float coverRatio = 0.5f;
		[Range(0,1)]
		public float gainyness = 0.2f;
		[Range(0.1f,50)]
		public float scale = 10;

		[Range(-1,1)]
		public float asteroidHitChanceEffect;
		[Range(-1,1)]
		public float radarRangeEffect;
		[Range(-1,1)]
		public float metersPerFuelEffect;
	}
}
