// Stand-in for Unity's engine (UnityEngine.EventSystems): pointer interfaces, event data and the UIBehaviour base.

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    /// <summary>
    /// These declare no methods, unlike Unity's, which require OnPointerDown and its kin.
    /// </summary>
    public interface IPointerDownHandler : IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }
}
