// Stand-in for Unity's event handler interfaces (UnityEngine.EventSystems) that selection sends to.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }
}
