/*
 * Loads the Unity Cloud Build manifest text asset from Resources and parses it with JsonUtility
 * into the public fields. The parsed result is cached in a static field.
 */
using UnityEngine;

public class UCBManifest
{
	public string scmCommitId;
	public string scmBranch;
	public string buildNumber;
	public string buildStartTime;
	public string projectId;
	public string bundleId;
	public string unityVersion;
	public string cloudBuildTargetName;

	static UCBManifest cachedManifest = null;

	/// <summary>
	/// Returns 0 when buildNumber is missing or is not an integer.
	/// </summary>
	public int BuildNumber
	{
		get
		{
			int number;
			if (int.TryParse(buildNumber, out number))
			{
				return number;
			}
			return 0;
		}
	}

	public static UCBManifest Read()
	{
		// A missing asset leaves the cache null, so every later call tries the load again.
		if (cachedManifest == null)
		{
			TextAsset manifestAsset = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
			if (manifestAsset != null)
			{
				cachedManifest = JsonUtility.FromJson<UCBManifest>(manifestAsset.text);
			}
		}
		return cachedManifest;
	}

	public static string ShortenTargetName(string targetName)
	{
		switch (targetName)
		{
			case "default-windows-desktop-32-bit":	return "win32";
			case "default-windows-desktop-64-bit":	return "win64";
			default:								return targetName;
		}
	}
}
