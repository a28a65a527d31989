// Stand-in for Prime31's Utils (shared by the Prime31 plug-ins): only logObject.
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class Utils {
		// Logs each item of a list (or the object itself when it is not a list).
		public static void logObject(object obj) {
			IEnumerable items = obj as IEnumerable;
			if (items == null || obj is string) {
				Debug.Log(obj == null ? "null" : obj.ToString());
				return;
			}
			foreach (object item in items) {
				Debug.Log(item == null ? "null" : item.ToString());
			}
		}
	}
}
