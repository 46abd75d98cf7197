// Stand-in for the Unity engine: namespaces the scripts import without using any type from them
// (UnityEngine.Jobs, .Serialization, .Profiling, .Assertions, .SocialPlatforms). Each holds one internal
// marker so that the namespace exists; nothing public is declared.
namespace UnityEngine.Jobs
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker
    {
    }
}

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

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker
    {
    }
}
