// Stand-in for third-party namespaces the game imports but never uses (libraries not available here): one placeholder type each so every `using` resolves.
namespace MoreMountains.Feedbacks
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace DarkTonic.MasterAudio
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace GoogleSheet.Core.Type
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace DiceKingdom.ScriptableObjectArchitecture
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace EnhancedScrollerDemos.CellSize1
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace UnityEngine.Playables
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace GoogleMobileAds.Common
{
    internal static class ImportOnlyPlaceholder
    {
    }
}
