/*
 * Describes one integration to the base NativeTracebackIntegration through fixed overrides: an
 * identifier, a display name, a version string, its native library paths and empty class names.
 */
namespace Soomla.Traceback.Integrations {
  public class AppLovinTracebackIntegration : NativeTracebackIntegration {

    private const string TAG = "SoomlaTraceback AppLovinIntegration";

    /// <summary>
    /// The private constructor leaves the Instance property as the only way to create an object.
    /// </summary>
    private AppLovinTracebackIntegration() {
    }

    private static AppLovinTracebackIntegration instance = null;
		
    /// <summary>
    /// Creates the single instance on first read and returns that same object afterward.
    /// </summary>
    private static AppLovinTracebackIntegration Instance {
      get {
        if (instance == null) {
          instance = new AppLovinTracebackIntegration ();
        }
        return instance;
      }
    }

    public override string GetIntegrationName()  {
      return "applovin";
    }

    public override string GetIntegrationDisplayName() {
      return "AppLovin";
    }

    public override string GetIntegrationVersion() {
      return "2.2.6";
    }

    /// <summary>
    /// Lists the iOS static library path first and the Android jar path second.
    /// </summary>
    public override string[] GetDependencies() {
      return new string[] { "Plugins/iOS/SoomlaTraceback/libAppLovinTracebackIntegration.a",
      "Plugins/Android/SoomlaTraceback/libs/AppLovinTracebackIntegration.jar" };
    }

    /// <summary>
    /// Returns an empty string, as GetAndroidClassName does.
    /// </summary>
    public override string GetiOSClassName() {
      return "";
    }

    public override string GetAndroidClassName() {
      return "";
    }
  }
}
