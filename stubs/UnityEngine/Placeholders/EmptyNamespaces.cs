// Stand-in placeholders for Unity namespaces that src/ imports but takes nothing from (UnityEngine.Assertions,
// UnityEngine.Playables, UnityEngine.UIElements, UnityEngine.SocialPlatforms). One internal type each makes the
// namespace exist for the `using`; nothing public is added, so nothing can capture a name in src/.
namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Playables
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.UIElements
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespacePlaceholder
    {
    }
}
