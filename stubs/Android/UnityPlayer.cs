// Plain stand-in for the game's Android side: UnityPlayer with the game's activity, and the billing service behind its Pay, which answers unpaid.
using System;
using UnityEngine;

namespace com.unity3d.player {
	public class UnityPlayer {
		public static GameActivity currentActivity = new GameActivity ();

		public static void UnitySendMessage (string objectName, string methodName, string message) {
			GameObject target = GameObject.Find (objectName);
			if (target != null) {
				target.SendMessage (methodName, message);
			}
		}
	}

	public class GameActivity {
		string callbackClass;

		public void setCallbackClass (string name) {
			callbackClass = name;
		}

		// the payment dialog: its answer goes back to the callback object
		public void Pay (string code) {
			string result = Billing.paid ? "success" : "fail";
			Console.WriteLine ("pay " + code + ": " + result);
			UnityPlayer.UnitySendMessage (callbackClass, "PayResult", result);
		}
	}

	// only a test's own call sets paid
	static class Billing {
		internal static bool paid;
	}
}
