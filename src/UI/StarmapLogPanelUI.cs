/*
 * Keeps a static, colour-tagged log of starmap messages and shows it in a Text through a scene
 * panel found by tag. AddLine and Clear work on the shared list even when no panel exists. The
 * panel trims the list to maxLinesToShow and redraws it on each change and whenever it is enabled.
 * WriteTo and ReadFrom save and restore the lines through ES2 under a given key.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR.UI
{
	public class StarmapLogPanelUI
		: MonoBehaviour
	{
		public enum MsgType
		{
			Normal,
			Good,
			Bad,
		}

		private static StarmapLogPanelUI instance;
		private static Color normalColor = UnityEngine.Color.white;
		private static Color goodColor = UnityEngine.Color.green;
		private static Color badColor = UnityEngine.Color.red;

		public ScrollRect scrollRectForText;
		public Text text;

		public int maxLinesToShow = 50;
		private static LinkedList<string> lines = new LinkedList<string>();

		public static void Clear()
		{
			lines.Clear();
			if(Instance != null)
			{
				Instance.UpdateTextComponent();
			}
		}

		public static void AddLine(MsgType msgType, string line)
		{
			Color c = normalColor;
			if(msgType == MsgType.Good)
			{
				c = goodColor;
			}
			if(msgType == MsgType.Bad)
			{
				c = badColor;
			}

			lines.AddLast(ColorWrap(line, c));
			
			if(Instance != null)
			{
				Instance.UpdateTextComponent();
			}
		}

		/// <summary>
		/// Logs only a non-zero change whose direction has a format; the format arguments are {0}
		/// old, {1} new and {2} difference. For example, 10 to 7 uses decreaseFormat with a diff of
		/// -3, coloured Bad unless reverseGoodBadColors is set. Returns whether a line was added.
		/// </summary>
		public static bool LogChange(string increaseFormat, string decreaseFormat, float oldValue, float newValue, bool reverseGoodBadColors)
		{
			float diff = newValue - oldValue;
			if(diff != 0)
			{
				if(diff > 0 && string.IsNullOrEmpty(increaseFormat))
				{
					return false;
				}
				if(diff < 0 && string.IsNullOrEmpty(decreaseFormat))
				{
					return false;
				}
				bool positive = reverseGoodBadColors ? diff < 0 : diff > 0;
				StarmapLogPanelUI.MsgType msgType = positive ? StarmapLogPanelUI.MsgType.Good : StarmapLogPanelUI.MsgType.Bad;
				string str = string.Format(diff > 0 ? increaseFormat : decreaseFormat, oldValue, newValue, diff);
				StarmapLogPanelUI.AddLine(msgType, str);
				return true;
			}
			return false;
		}

		public static void WriteTo(ES2Writer w, string key)
		{
			w.Write(new List<string>(lines), key);
		}

		public static void ReadFrom(ES2Reader r, string key)
		{
			lines = new LinkedList<string>(r.ReadList<string>(key));
		}
		
		private static string ColorWrap(string str, Color c)
		{
			// Builds a rich-text colour tag from the RGB bytes, so green gives "<color=#00ff00>";
			// alpha is ignored.
			return "<color=#" + ((byte)(c.r * 255)).ToString("x2") + ((byte)(c.g*255)).ToString("x2") + ((byte)(c.b*255)).ToString("x2") + ">" + str + "</color>";
		}

		void OnEnable()
		{
			this.UpdateTextComponent();
		}

		public void UpdateTextComponent()
		{
			// Oldest lines are dropped here, so the list is trimmed only when a panel redraws.
			while(lines.Count > this.maxLinesToShow)
			{
				lines.RemoveFirst();
			}

			StringBuilder sb = new StringBuilder();
			int c = lines.Count;
			int i = 0;
			foreach(string l in lines)
			{
				++i;
				bool last = i == c;
				if(last)
				{
					sb.Append("<b>");
				}
				sb.Append("# ").Append(l);
				if(last)
				{
					sb.Append("</b>\n");
				}
				else
				{
					sb.Append("\n");
				}
			}
			this.text.text = sb.ToString();
			// Scrolls to the newest line at the bottom unless the left mouse button is held.
			if(this.scrollRectForText != null && Input.GetMouseButton(0) == false)
			{
				this.scrollRectForText.verticalNormalizedPosition = 0;
			}
		}

		public static StarmapLogPanelUI Instance
		{
			get
			{
				if(instance == null)
				{
					var go = GameObject.FindGameObjectWithTag("Starmap log panel");
					if(go != null)
					{
						instance = go.GetComponent<StarmapLogPanelUI>();
					}
				}
				return instance;
			}
		}
	}
}
