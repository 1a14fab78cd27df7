// Stand-in for the Unity engine's event types (UnityEngine.Events: UnityAction;
// UnityEngine.EventSystems: IPointerDownHandler, IPointerUpHandler, PointerEventData). Not the real
// engine: there is no event system; the host calls the pointer handlers itself.

namespace UnityEngine.Events
{
    /// <summary>A callback without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A callback with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.EventSystems
{
    /// <summary>Data of a pointer (touch or mouse) event.</summary>
    public class PointerEventData
    {
    }

    /// <summary>Receives pointer-down events.</summary>
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>Receives pointer-up events.</summary>
    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
