/*
 * Holds a fighter's combat stats and shield reference, and each frame shows the shield object only
 * while it has points left.
 */
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(ModuleData))]
	[RequireComponent(typeof(PlayMakerFSM))]
	public class Fighter : MonoBehaviourExtended
	{
		public Camera fighterCamera;
		
		public string displayClass;
		public Shield shield;

		[Range(0,1)]
		public float accuracy;
		[Range(0,1)]
		public float dodge;
		[Range(0,1)]
		public float deflect;

		public float approxDiameter = 10f;


		public ModuleData Module { get { return GetCachedComponent<ModuleData>(); } }


		/// <summary>
		/// False without a shield object or when the shield reports no generators.
		/// </summary>
		public bool HasShield { get { return shield != null && shield.HasGenerators; } }

		void Update()
		{
			if (shield != null)
				shield.gameObject.SetActive(shield.ShieldPoints > 0);
		}
	}
}
