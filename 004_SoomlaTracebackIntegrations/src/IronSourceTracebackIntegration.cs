/*
 * Describes the IronSource integration to the traceback plugin by overriding
 * NativeTracebackIntegration getters with fixed values: names, version and native library paths. A
 * private, lazily created singleton holds the one instance.
 */
using Soomla.Traceback;

namespace Soomla.Traceback.Integrations {
	public class IronSourceTracebackIntegration : NativeTracebackIntegration {

		private const string TAG = "SoomlaTraceback IronSourceIntegration";

	    // Singleton
	    private static IronSourceTracebackIntegration instance;
	    private IronSourceTracebackIntegration() {}
	    /// <summary>
	    /// Creates the instance on first read and returns that same object on every later read.
	    /// </summary>
	    private static IronSourceTracebackIntegration Instance {
	        get {
	            if(instance == null) {
                    instance = new IronSourceTracebackIntegration();
	            }
	            return instance;
	        }
	    }

	    /// <summary>
	    /// The internal name "supersonic" differs from the display name returned below.
	    /// </summary>
	    public override string GetIntegrationName() {
	        return "supersonic";
	    }

		public override string GetIntegrationDisplayName() {
			return "IronSource";
		}

		public override string GetIntegrationVersion() {
			return "3.2.5";
		}

		/// <summary>
		/// Lists one library per platform, the iOS static library first and then the Android jar,
		/// each under the Plugins folder.
		/// </summary>
		public override string[] GetDependencies() {
			return new string[] {"Plugins/iOS/SoomlaTraceback/libIronSourceTracebackIntegration.a", "Plugins/Android/SoomlaTraceback/libs/IronSourceTracebackIntegration.jar"};
		}

		public override string GetiOSClassName() {
			return "";
		}

		public override string GetAndroidClassName() {
			return "";
		}
	}
}
