/*
 * A PlayMaker action that generates a starmap field texture. Create seeds Unity's random
 * generator, fills the simplex noise permutation table from it, samples noise per pixel with a
 * random gain, and colours covered pixels with the field's effects encoded in RGB. It can also put
 * the texture on a target renderer and size the object to match. The action stores the texture and
 * finishes.
 */
using System;
using UnityEngine;

using SOLRETOR.Generator;


namespace SOLRETOR.PlaymakerAction
{

[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
[HutongGames.PlayMaker.Tooltip("Creates and places field on starmap")]
public class CreateField : HutongGames.PlayMaker.FsmStateAction
{

    public HutongGames.PlayMaker.FsmInt seed;

    [HutongGames.PlayMaker.RequiredField]
    [HutongGames.PlayMaker.ObjectType(typeof(SOLRETOR.Generator.StarmapFieldParams))]
    public HutongGames.PlayMaker.FsmObject fieldParams;

    public HutongGames.PlayMaker.FsmTexture storeTexture;

    public HutongGames.PlayMaker.FsmGameObject targetGameObject;


    public override void Reset()
    {
    }

    public override void OnEnter()
    {
        // Finishing first does not skip the work, because Create still runs synchronously within
        // this call.
        Finish();

        storeTexture.Value = Create(seed.Value, fieldParams.Value as SOLRETOR.Generator.StarmapFieldParams, targetGameObject.Value);
    }


    public static Texture2D Create(int seed, StarmapFieldParams fp, GameObject targetGameObject = null)
    {
        // The same seed and parameters give the same texture. This also resets the global Random
        // state that other code shares.
        UnityEngine.Random.InitState(seed);

        // The noise permutation table is filled from the seeded generator, so each seed gives its
        // own noise pattern.
        byte[] ary = new byte[512];
        for (int i = 0 ; i < ary.Length ; i++)
        {
            ary[i] = (byte) UnityEngine.Random.Range(0, 256);
        }
        SimplexNoise.Noise.perm = ary;

        var txt = new Texture2D(fp.mapWidth, fp.mapHeight, TextureFormat.ARGB32, false);
        var fill = txt.GetPixels();

        for (int j = 0 ; j < fp.mapHeight ; j++)
        {
            for (int i = 0 ; i < fp.mapWidth ; i++)
            {
                // Coordinates span 0 to scale. With width 256 and scale 4, column 128 samples x =
                // 2.
                float x = ((float) i / fp.mapWidth) * fp.scale;
                float z = ((float) j / fp.mapHeight) * fp.scale;
                // Maps the noise from roughly -1..1 into 0..1 so it can be compared with
                // coverRatio.
                float noise = SimplexNoise.Noise.Generate(x, z) * 0.5f + 0.5f;
                // The gain lies between 1 - gainyness (clamped to 0..1) and 1. A gainyness of 0
                // leaves the noise unchanged, and 0.3 scales it by 0.7 to 1.
                noise *= UnityEngine.Random.Range(Mathf.Clamp01(1 - fp.gainyness), 1f);
                // Effects in -1..1 are stored as (e + 1) / 2, so 0 becomes 0.5, -1 becomes 0 and 1
                // becomes 1. Uncovered pixels are neutral 0.5 grey with alpha 0.
                Color c = (noise < fp.coverRatio) ? new Color((fp.asteroidHitChanceEffect + 1) * 0.5f, (fp.radarRangeEffect + 1) * 0.5f, (fp.metersPerFuelEffect + 1) * 0.5f, 1) : new Color(0.5f, 0.5f, 0.5f, 0);
                // Rows are stored one after another, matching the layout GetPixels returned.
                fill[j * fp.mapWidth + i] = c;
            }
        }

        txt.SetPixels(fill);
        // Apply uploads the pixel changes to the GPU. Without it the renderer would not show them.
        txt.Apply();

        if (targetGameObject != null)
        {
            targetGameObject.GetComponent<Renderer>().material.mainTexture = txt;
            // Scale follows the map size, so a 128×64 map with transformScale 0.1 gives (12.8,
            // 6.4, 12.8).
            targetGameObject.transform.localScale = new Vector3(fp.mapWidth, fp.mapHeight, fp.mapWidth) * fp.transformScale;
        }

        return txt;
    }
}

} // END namespace SOLRETOR.PlaymakerAction
