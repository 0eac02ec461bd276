/*
 * Provides website and download buttons and checks at start whether a newer build than the running
 * one is available. The Start coroutine reads the local build manifest, downloads the latest build
 * number as plain text and shows one of two UI groups. The parsed number is kept for
 * OpenDownloadUrl.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace SOLRETOR
{
    public class GameLinksUI : MonoBehaviour
    {
        const string WEBSITE_URL = "http://game.example/";

        const string DOWNLOAD_URL = "http://updates.example/builds/ST-Earth-64bit-latest.zip";
        const string LATEST_BUILD_CHECK_URL = "http://updates.example/builds/latest_build.txt";

        public GameObject updateNotAvailableGroup;
        public GameObject updateAvailableGroup;

        int latestBuildNumber;

        private IEnumerator Start()
        {
            latestBuildNumber = 0;
            UCBManifest localBuildManifest = UCBManifest.Read();

            // Without a local manifest there is nothing to compare against, so neither group is
            // changed.
            if (localBuildManifest == null)
            {
                Debug.LogWarning("Local build info not available. Can't check for latest builds");
                yield break;
            }

            WWW www = new WWW(LATEST_BUILD_CHECK_URL);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Latest build info download failed. URL: "+LATEST_BUILD_CHECK_URL);
                yield break;
            }

            string latestBuildString = www.text;
            // A failed TryParse leaves latestBuildNumber at 0, which makes OpenDownloadUrl use the
            // generic link.
            if (string.IsNullOrEmpty(latestBuildString) || !int.TryParse(latestBuildString, out latestBuildNumber))
            {
                Debug.LogError("Latest build info parse failed. URL: " + LATEST_BUILD_CHECK_URL);
                yield break;
            }

            Debug.Log("Latest build is " + latestBuildNumber + ". Running build "+localBuildManifest.BuildNumber);

            // Only a strictly higher remote number counts as an update; equal or lower shows the
            // not-available group.
            if (latestBuildNumber > localBuildManifest.BuildNumber)
            {
                updateAvailableGroup.SetActive(true);
                updateNotAvailableGroup.SetActive(false);
            }
            else
            {
                updateAvailableGroup.SetActive(false);
                updateNotAvailableGroup.SetActive(true);
            }

        }

        public void OpenWebsiteUrl()
        {
            Application.OpenURL(WEBSITE_URL);
        }
        public void OpenDownloadUrl()
        {
            // Once a build number is known, each "latest" in the download link is replaced by it,
            // so 1234 yields a file ending in -1234.zip.
            Application.OpenURL(latestBuildNumber <= 0 ? DOWNLOAD_URL : DOWNLOAD_URL.Replace("latest", latestBuildNumber.ToString()));
        }
    }
}
