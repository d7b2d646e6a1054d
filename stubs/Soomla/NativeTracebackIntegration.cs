// Stand-in for the Soomla Traceback add-on's base of a native SDK integration: what each integration
// tells Soomla about itself.
namespace Soomla.Traceback
{
    public abstract class NativeTracebackIntegration
    {
        public abstract string GetIntegrationName();
        public abstract string GetIntegrationDisplayName();
        public abstract string GetIntegrationVersion();
        public abstract string[] GetDependencies();
        public abstract string GetiOSClassName();
        public abstract string GetAndroidClassName();
    }
}
