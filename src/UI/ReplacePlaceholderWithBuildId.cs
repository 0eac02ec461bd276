/*
 * Replaces the placeholder in this object's Text with the build number and the first 12 characters
 * of the commit id from UCBManifest.Read, or with "N/A" when Read returns null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI {
	[RequireComponent (typeof (Text))]
	public class ReplacePlaceholderWithBuildId : MonoBehaviour {
		public string placeholder = "[BuildId]";

		void Start () {
			Text text = GetComponent<Text> ();
			UCBManifest manifest = UCBManifest.Read ();
			if (manifest != null && text != null) {
				string theString = string.Format("{0} ({1})", manifest.buildNumber, manifest.scmCommitId.Substring(0, 12));
				text.text = text.text.Replace (placeholder, theString);
			} else {
				text.text = text.text.Replace (placeholder, "N/A");
			}
		}
	}
}
