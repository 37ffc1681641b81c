// Stand-in for Unity's API: UnityEvent, the EventSystem, UI graphics and buttons, the Input System's UI input module, TextMeshPro text.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub; Unity's BaseEventData keeps it and
        /// exposes the current selection through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }
        bool updatedOnce;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            if (currentSelectedGameObject != null) Execute<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            currentSelectedGameObject = selected;
            if (selected != null) Execute<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // Gathers the handlers of one kind on an object's active and enabled components, then calls each.
        internal static void Execute<T>(GameObject target, Action<T> call) where T : class
        {
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(handler);
            handlers.ForEach(call);
        }

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        void Update()
        {
            if (updatedOnce) return;
            updatedOnce = true;
            if (currentSelectedGameObject == null && firstSelectedGameObject != null)
                SetSelectedGameObject(firstSelectedGameObject);
        }
    }

    public class BaseInputModule : UIBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public class Image : Graphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    /// <summary>
    /// This stub has only the four explicit targets and no navigation mode, so Move never finds a
    /// neighbour by position the way Unity's default Automatic mode does.
    /// </summary>
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }
    }

    public class Button : Selectable, ISubmitHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// This stub only invokes onClick; Unity's Button also plays its Pressed state transition
        /// when submitted.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // While enabled: its "UI" actions are on; Navigate moves the selection along the buttons' navigation,
    // Submit calls ISubmitHandler on the selected object (Button's onClick, ButtonAudio).
    public class InputSystemUIInputModule : BaseInputModule
    {
        InputActionAsset actions = new DefaultInputActions().asset;
        /// <summary>
        /// In this stub, a held direction moves the selection only once; Unity's module repeats the
        /// move after a delay for as long as the direction is held.
        /// </summary>
        bool navigating;

        public InputActionAsset actionsAsset
        {
            get => actions;
        }

        InputAction Find(string name) => actions.FindActionMap("UI")?.FindAction(name);

        void SetActions(bool enable)
        {
            InputActionMap map = actions.FindActionMap("UI");
            if (map == null) return;
            if (enable) map.Enable(); else map.Disable();
            Vector2 v = Find("Navigate")?.ReadValue<Vector2>() ?? new Vector2(0, 0);
            navigating = v.x != 0 || v.y != 0;   // a direction already held does not move
        }

        void OnEnable() => SetActions(true);
        void OnDisable() => SetActions(false);

        void Update()
        {
            EventSystem es = GetComponent<EventSystem>();
            if (es == null) es = EventSystem.current;
            if (es == null) return;

            InputAction navigate = Find("Navigate");
            if (navigate != null)
            {
                Vector2 v = navigate.ReadValue<Vector2>();
                bool nonZero = v.x != 0 || v.y != 0;
                if (nonZero && !navigating) Move(es, v);
                navigating = nonZero;
            }

            InputAction submit = Find("Submit");
            GameObject selected = es.currentSelectedGameObject;
            if (submit != null && submit.WasPressedThisFrame() && selected != null)
            {
                var data = new BaseEventData(es);
                EventSystem.Execute<ISubmitHandler>(selected, h => h.OnSubmit(data));
            }
        }

        static void Move(EventSystem es, Vector2 v)
        {
            GameObject selected = es.currentSelectedGameObject;
            if (selected == null) return;
            Selectable from = selected.GetComponent<Selectable>();
            if (from == null) return;
            Navigation nav = from.navigation;
            Selectable to = Math.Abs(v.x) > Math.Abs(v.y)
                ? (v.x > 0 ? nav.selectOnRight : nav.selectOnLeft)
                : (v.y > 0 ? nav.selectOnUp : nav.selectOnDown);
            if (to != null && to.gameObject.activeInHierarchy && to.interactable)
                es.SetSelectedGameObject(to.gameObject);
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
