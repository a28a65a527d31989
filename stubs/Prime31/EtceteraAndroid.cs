// Stand-in for Prime31's EtceteraAndroid (Etcetera native-alert plug-in): native alerts and the
// progress dialog, printed to the console through Debug.Log as they happen. An alert stays pending
// until the host presses its button with pressAlertButton.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid {
		// The pending alert as printed ("title: message [button]"), null when none.
		public static string pendingAlert { get; private set; }
		// The button of the pending alert, null when none.
		public static string pendingAlertButton { get; private set; }
		public static bool progressDialogShown { get; private set; }

		public static void showAlert(string title, string message, string button) {
			pendingAlert = title + ": " + message + " [" + button + "]";
			pendingAlertButton = button;
			Debug.Log("[alert] " + pendingAlert);
		}

		public static void showProgressDialog(string title, string message) {
			progressDialogShown = true;
			Debug.Log("[progress] " + title + (string.IsNullOrEmpty(message) ? string.Empty : ": " + message));
		}

		public static void hideProgressDialog() {
			progressDialogShown = false;
			Debug.Log("[progress] hidden");
		}

		// Presses a button of the pending alert: when it is that alert's button, the alert closes
		// and EtceteraAndroidManager.alertButtonClickedEvent is raised with it. False otherwise.
		public static bool pressAlertButton(string button) {
			if (pendingAlert == null || button != pendingAlertButton) {
				return false;
			}
			pendingAlert = null;
			pendingAlertButton = null;
			EtceteraAndroidManager.RaiseAlertButtonClicked(button);
			return true;
		}

		// For tests: no pending alert, no progress dialog, nobody listening to alert buttons.
		public static void Reset() {
			pendingAlert = null;
			pendingAlertButton = null;
			progressDialogShown = false;
			EtceteraAndroidManager.RemoveAllSubscribers();
		}
	}
}
