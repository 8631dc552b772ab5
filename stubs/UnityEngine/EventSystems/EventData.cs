// Stand-in for Unity's event data (UnityEngine.EventSystems): BaseEventData and PointerEventData.
namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        protected EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public partial class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity's constructor also sets pointer defaults such as pointerId -1, but this stub keeps
        /// only the event system.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
