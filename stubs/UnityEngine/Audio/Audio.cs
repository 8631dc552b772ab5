// Stand-in for Unity's audio mixer (UnityEngine.Audio): the scripts only name the namespace.
namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object { }
}
