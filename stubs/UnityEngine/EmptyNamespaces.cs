// Namespaces the game imports but uses nothing from (Unity's Profiling, Assertions and UNet
// NetworkSystem, and the RestKit, TagSystem and ScriptableObjectArchitecture add-ons): they only have to exist.
namespace UnityEngine.Profiling
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace RestKit
{
    internal static class NamespaceMarker
    {
    }
}

namespace TagSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace ScriptableObjectArchitecture
{
    internal static class NamespaceMarker
    {
    }
}
