// Namespaces the scripts only name in `using` (SimpleJSON, cakman, Advertisements and a few SDK
// sub-namespaces). A namespace exists only with a type in it, so each holds an empty marker.
namespace SimpleJSON { internal static class UsingOnly { } }
namespace cakman { internal static class UsingOnly { } }
namespace Advertisements { internal static class UsingOnly { } }
namespace GoogleMobileAds { internal static class UsingOnly { } }
namespace YouAPPiSDK { internal static class UsingOnly { } }
namespace DG.Tweening.Core { internal static class UsingOnly { } }
namespace DG.Tweening.Core.Easing { internal static class UsingOnly { } }
namespace DG.Tweening.Plugins.Options { internal static class UsingOnly { } }
namespace Spine.Unity.Examples { internal static class UsingOnly { } }
