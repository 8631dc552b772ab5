// Stand-in for UnityEngine.Light: keeps its colour, intensity and range; nothing is lit.
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
