/*
 * Holds an inspector-edited list of text lines, each flagged safe or not.
 */
using System;
using UnityEngine;

namespace SOLRETOR {
public class LogLines : MonoBehaviour {
	[Serializable]
	public class Line {
		public string text;
		public bool isSafe;
	}

	public Line[] lines;
}
}
