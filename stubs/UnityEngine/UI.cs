// Stand-in for UnityEngine.UI, UnityEngine.Events and the two Unity UI Extensions components the
// scripts use (NicerOutline, HorizontalScrollSnap). Components hold their state; layout is not
// computed and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneWith(Dictionary<Object, Object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }

        internal override UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            // Listeners added with AddListener go with the copy here, so a clone's event calls the
            // original's listeners. Unity's Instantiate copies only the listeners stored with the
            // object, not ones added at runtime.
            copy.listeners = listeners.ToList();
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }

        internal override UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = listeners.ToList();
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public Image image
        {
            // Unity's Selectable.image returns the target graphic as an Image, or null when there
            // is none. This stub returns the object's own Image and adds one when it is missing.
            get { return GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class ScrollRect : UIBehaviour
    {
        public bool horizontal = true;
        public bool vertical = true;
        RectTransform viewportRef;
        float horizontalPosition, verticalPosition = 1f;

        /// <summary>The scene's viewport child; a missing one is made as the scene held it.</summary>
        public RectTransform viewport
        {
            get
            {
                if (viewportRef == null)
                {
                    viewportRef = (RectTransform)(transform.Find("Viewport") ?? new GameObject("Viewport").transform);
                    if (viewportRef.parent != transform) viewportRef.SetParent(transform, false);
                }
                return viewportRef;
            }
            set { viewportRef = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return horizontalPosition; }
            set { horizontalPosition = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return verticalPosition; }
            set { verticalPosition = Mathf.Clamp01(value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public int constraintCount = 2;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class NicerOutline : UIBehaviour
    {
    }

    /// <summary>
    /// Pages are the object's children. The current page moves with NextScreen and GoToScreen; the
    /// pagination object's toggles mark it.
    /// </summary>
    public class HorizontalScrollSnap : UIBehaviour
    {
        public GameObject[] ChildObjects = new GameObject[0];
        public GameObject Pagination;
        int page;

        public int CurrentPage { get { return page; } }

        void Awake()
        {
            ChildObjects = transform.children.Where(t => t.name != "Viewport").Select(t => t.gameObject).ToArray();
        }

        public void NextScreen()
        {
            if (page < ChildObjects.Length - 1) GoToScreen(page + 1);
        }

        public void GoToScreen(int screenIndex)
        {
            page = Math.Max(0, Math.Min(screenIndex, ChildObjects.Length - 1));
            UpdateLayout();
        }

        /// <summary>Takes a page out of the scroll content and hands it back, inactive.</summary>
        public void RemoveChild(int index, out GameObject ChildRemoved)
        {
            ChildRemoved = ChildObjects[index];
            ChildRemoved.transform.SetParent(null, false);
            ChildRemoved.SetActive(false);
            ChildObjects = ChildObjects.Where((g, i) => i != index).ToArray();
            if (page >= ChildObjects.Length) page = Math.Max(0, ChildObjects.Length - 1);
        }

        /// <summary>Shows only the current page and sets the pagination toggle that marks it.</summary>
        public void UpdateLayout()
        {
            for (int i = 0; i < ChildObjects.Length; i++) ChildObjects[i].SetActive(i == page);
            if (Pagination == null) return;
            int n = 0;
            foreach (Transform t in Pagination.transform.children)
            {
                Toggle toggle = t.gameObject.GetComponentNoAdd(typeof(Toggle)) as Toggle;
                if (toggle != null) toggle.isOn = n == page;
                n++;
            }
        }
    }
}
