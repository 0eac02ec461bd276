/*
 * Saves a PNG screenshot into a subfolder of the user's Pictures folder when the SysReq key is
 * released, creating the folder if needed and optionally adding a number to avoid overwriting.
 */
using UnityEngine;
using System.IO;

namespace SOLRETOR
{
	public class ScreenshotMaker : MonoBehaviourExtended
	{
		public string directory;
		public string fileName;
		public bool autoNumber;
		public int superSize;
		private int screenshotCount;

		void OnGUI ()
		{
			if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.SysReq)
			{
				TakeScreenshot ();
			}
		}

		void TakeScreenshot ()
		{
			string directory = System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyPictures).Replace ("\\", "/") + "/"+this.directory+"/";
			if (!Directory.Exists (directory))
			{
				Directory.CreateDirectory (directory);
			}
			string fullPath = directory + this.fileName + ".png";
			if (this.autoNumber)
			{
				// The count persists between captures; with shot.png and shot1.png present, the
				// loop tries shot1 and then shot2, which it uses.
				while (File.Exists (fullPath))
				{
					screenshotCount++;
					fullPath = directory + fileName + screenshotCount + ".png";
				}
			}
			Application.CaptureScreenshot (fullPath, superSize);
		}
	}
}
