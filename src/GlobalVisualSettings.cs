/*
 * Scene-wide store of UI and visual tuning: colours, timings, animation curves, textures, outline
 * settings and crew skill bounds. Other code reaches it through the static Instance property. That
 * property finds the single GameObject tagged "Global visual settings" and caches its component.
 * Values are set in the inspector on that object.
 */
using System;
using UnityEngine;

namespace SOLRETOR
{
	public class GlobalVisualSettings : MonoBehaviour
	{
	    static GlobalVisualSettings instance;
	    public static GlobalVisualSettings Instance
	    {
	        get
	        {
	            // Unity's overloaded null check also treats a destroyed component as null, so the
	            // lookup runs again after the cached one is destroyed.
	            if (instance == null)
	            {
	                var go = GameObject.FindGameObjectWithTag("Global visual settings");
	                // If no object has the tag, instance stays null and null is returned. The
	                // search then repeats on every call until such an object exists.
	                if (go != null)
	                {
	                    instance = go.GetComponent<GlobalVisualSettings>();
	                }
	            }
	 
	            return instance;
	        }
	    }

		/// <summary>
		/// Serializable so that the nested bounds appear and save inside the inspector of this
		/// component.
		/// </summary>
		[Serializable]
		public class MinMaxSkills
		{
			public float minRepairSkill = 0.1f;
			public float maxRepairSkill = 1;

			public float minOperateSkill = 0.1f;
			public float maxOperateSkill = 1;

			public float minFightFireSkill = 0.1f;
			public float maxFightFireSkill = 1;

			public float minMoveSpeed = 0.1f;
			public float maxMoveSpeed = 1;
		}

		public MinMaxSkills minMaxSkills;


		public Color uiColor = Color.white;
		public float ttyCharTime = 0.05f;
		
		public AnimationCurve shieldHitAlpha;
		public float shieldHitDuration;
	    public AnimationCurve hpChanceDamageColorR;
	    public AnimationCurve hpChanceDamageColorG;
	    public AnimationCurve hpChanceDamageColorB;

	    public AnimationCurve hpChanceHealthColorR;
	    public AnimationCurve hpChanceHealthColorG;
	    public AnimationCurve hpChanceHealthColorB;

		public Texture2D hitColorSpecter;
		public Texture2D healthSpecter;
		public float animationCharTime = 0.02f;

		public Color aboutToBeSelectedOutlineColor = new Color(0, 1, 0, 0.5f);

		public Color selectedOutlineColor = new Color(0, 1, 0, 1);
		public Color hoverOutlineColor = new Color(0, 1, 0, 0.5f);
		public Color hoverUncheckedOutlineColor = new Color(1, 1, 1, 0.5f);
		/// <summary>
		/// Both outline spread values are limited to 0–20 in the inspector. Nothing here enforces
		/// that the minimum stays below the maximum.
		/// </summary>
		[Range(0, 20)]
		public float outlineMinSpread = 3;
		[Range(0, 20)]
		public float outlineMaxSpread = 10;

		public Color notMineSelectedOutlineColor = new Color(1, 0, 0, 1);
		public Color notMineHoverOutlineColor = new Color(1, 0, 0, 0.5f);
		public Color notMineSecondaryOutlineColor = new Color(0.5f, 0.5f, 0.5f, 1);
		public Color notMineDarkenColor = new Color(0.5f, 0.5f, 0.5f, 1);
		public Color notMineHoverUncheckedOutlineColor = new Color(1, 1, 1, 0.5f);
		public Color orbitLineColor = Color.white;

		public Color weapongTargetLineColor = Color.red;

		public Font risingTextFont;
		public int risingTextSize = 16;
	}
}
