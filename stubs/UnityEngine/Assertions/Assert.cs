// Stand-in for Unity's assertions (UnityEngine.Assertions, .Must): the scripts name the namespaces and call nothing in them.
namespace UnityEngine.Assertions
{
    public static partial class Assert { }
}
namespace UnityEngine.Assertions.Must
{
    public static partial class MustExtensions { }
}
