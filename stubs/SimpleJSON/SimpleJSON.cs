// Stand-in for SimpleJSON: the scripts only name its namespace, which needs one type to exist.
namespace SimpleJSON
{
    internal class JSONNode { }
}
