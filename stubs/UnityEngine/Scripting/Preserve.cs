// Stand-in for Unity's scripting attributes (UnityEngine.Scripting): the scripts name the namespace.
namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute { }
}
