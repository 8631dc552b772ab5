// Stand-in for Unity's UIBehaviour (UnityEngine.EventSystems): the base of every UI component.
namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }
    }
}
