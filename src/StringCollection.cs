/*
 * Data-only component holding a public array of strings.
 */
using UnityEngine;

namespace SOLRETOR
{
	public class StringCollection : MonoBehaviour
	{
		public string[] strings;
	}
}
