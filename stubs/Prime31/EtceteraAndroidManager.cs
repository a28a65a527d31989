// Stand-in for Prime31's EtceteraAndroidManager (Etcetera native-alert plug-in): the event raised
// when a button of a native alert is pressed. EtceteraAndroid raises it.
using System;

namespace Prime31
{
	public static class EtceteraAndroidManager {
		public static event Action<string> alertButtonClickedEvent;

		internal static void RaiseAlertButtonClicked(string button) {
			if (alertButtonClickedEvent != null) {
				alertButtonClickedEvent(button);
			}
		}

		internal static void RemoveAllSubscribers() {
			alertButtonClickedEvent = null;
		}
	}
}
