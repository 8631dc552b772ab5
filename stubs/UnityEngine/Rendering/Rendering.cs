// Stand-in for Unity's rendering types (UnityEngine.Rendering): the shadow mode the scripts set.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
