/*
 * Describes a Unity Ads integration to the native traceback base class by overriding its metadata
 * methods with fixed values: identifiers, a version string and the plugin files it needs.
 */
using UnityEngine;

namespace Soomla.Traceback.Integrations {
	public class UnityAdsTracebackIntegration : NativeTracebackIntegration {
		private const string TAG = "SoomlaTraceback UnityAdsIntegration";

		private static UnityAdsTracebackIntegration instance = null;
		private UnityAdsTracebackIntegration() {
		}

		/// <summary>
		/// Creates the single instance on first read; the private constructor means no other code
		/// can make another.
		/// </summary>
		private static UnityAdsTracebackIntegration Instance {
			get {
				if(instance == null) {
					instance = new UnityAdsTracebackIntegration();
				}
				return instance;
			}
		}

		public override string GetIntegrationName() {
			return "unityads";
		}

		public override string GetIntegrationDisplayName() {
			return "UnityAds";
		}

		public override string GetIntegrationVersion() {
			return "3.2.3";
		}

		public override string[] GetDependencies() {
			// Builds a new array on each call, with one iOS library path and one Android jar path.
			string[] result = {
				"Plugins/iOS/SoomlaTraceback/libUnityAdsTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/UnityAdsTracebackIntegration.jar"
			};
			return result;
		}

		public override string GetiOSClassName() {
			return "";
		}

		public override string GetAndroidClassName() {
			return "";
		}
	}
}
