// 这些命名空间只被脚本的 using 引用，里面没有脚本用到的类型；每个放一个空类型，仅为让这些 using 能编译。
namespace TCPNetWork
{
    /// <summary>
    /// Static and internal with no members: it can't be created, isn't visible outside the
    /// assembly, and the same name can repeat in each namespace without clashing.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace ImageLoader
{
    internal static class NamespaceMarker
    {
    }
}

namespace AesEncryption
{
    internal static class NamespaceMarker
    {
    }
}

namespace PriveRia.StarModule
{
    internal static class NamespaceMarker
    {
    }
}

namespace PriveRia.GameCore
{
    internal static class NamespaceMarker
    {
    }
}

namespace PriveRia.BASE64.Decode
{
    /// <summary>
    /// A dotted name makes nested namespaces, so this one also sits under PriveRia.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.Scripts.GameCore.AR
{
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.Scripts.DataDefine.CloudResource
{
    internal static class NamespaceMarker
    {
    }
}

namespace Assets.Scripts.UnityEventAnalytics
{
    internal static class NamespaceMarker
    {
    }
}
