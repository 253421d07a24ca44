// Stand-in for Unity's UI system (host engine, not rebuilt): Canvas (in UnityEngine, as in Unity), UI
// graphics with depth from the end-of-frame canvas pass, the graphic registry, raycasters and
// EventSystem.RaycastAll sorting. Nothing is drawn; a canvas's world units count as screen pixels.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        [field: NonSerialized] public int renderOrder { get; private set; }
        public Camera worldCamera { get; set; }
        public int sortingLayerID { get; set; }

        // End of frame: active, enabled canvases in creation order get renderOrder 0, 1, ...; their
        // active, enabled graphics get depth 0, 1, ... depth-first; every other graphic gets -1.
        internal static void DrawAll()
        {
            var all = Engine.components.ToArray();
            foreach (var c in all) if (c is Graphic g) g.m_Depth = -1;
            int order = 0;
            foreach (var c in all)
                if (c is Canvas cv && !cv.m_Destroyed && cv.m_Enabled && cv.m_GameObject.activeInHierarchy)
                {
                    cv.renderOrder = order++;
                    int depth = 0;
                    Draw(cv, cv.m_GameObject, ref depth);
                }
        }

        static void Draw(Canvas cv, GameObject go, ref int depth)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (c is Graphic g && !g.m_Destroyed && g.m_Enabled && ReferenceEquals(g.canvas, cv)) g.m_Depth = depth++;
            foreach (var child in go.m_Transform.m_Children) Draw(cv, child.m_GameObject, ref depth);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera argument and any rotation are ignored, and world units are compared directly
        /// with pixels, whereas Unity projects the rectangle through the camera for non-overlay
        /// canvases.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect is null) return false;
            Vector3 p = rect.position, s = rect.lossyScale;
            Vector2 size = rect.sizeDelta, pivot = rect.pivot;
            float w = size.x * s.x, h = size.y * s.y;
            float minX = p.x - w * pivot.x, minY = p.y - h * pivot.y;
            return screenPoint.x >= minX && screenPoint.x <= minX + w && screenPoint.y >= minY && screenPoint.y <= minY + h;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [NonSerialized] internal int m_Depth = -1;
        [SerializeField] bool m_RaycastTarget = true;

        public int depth => m_Depth;
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t is not null; t = t.m_Parent)
                    if (t.m_GameObject.GetComponent(typeof(Canvas)) is Canvas c) return c;
                return null;
            }
        }
        /// <summary>
        /// Returns isActiveAndEnabled without consulting raycast filters or canvas groups up the
        /// hierarchy, which Unity's Graphic.Raycast does.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;

        protected override void OnEnable()
        {
            base.OnEnable();
            GraphicRegistry.Register(this);
        }
        protected override void OnDisable()
        {
            GraphicRegistry.Unregister(this);
            base.OnDisable();
        }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value; }
    }

    // Graphics are kept in registration order; the canvas of each is looked up when asked, so a
    // graphic that moves to another canvas is listed under the new one.
    public static class GraphicRegistry
    {
        internal static readonly List<Graphic> s_Graphics = new List<Graphic>();

        internal static void Register(Graphic g)
        {
            if (!s_Graphics.Exists(x => ReferenceEquals(x, g))) s_Graphics.Add(g);
        }
        internal static void Unregister(Graphic g) => s_Graphics.RemoveAll(x => ReferenceEquals(x, g));

        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            var list = new List<Graphic>();
            foreach (var g in s_Graphics)
                if (!g.m_Destroyed && canvas is not null && ReferenceEquals(g.canvas, canvas)) list.Add(g);
            return list;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Exists(x => ReferenceEquals(x, this))) s_Raycasters.Add(this);
        }
        protected override void OnDisable()
        {
            s_Raycasters.RemoveAll(x => ReferenceEquals(x, this));
            base.OnDisable();
        }
    }

    public class PointerEventData
    {
        public PointerEventData() { }
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// This is static here, whereas Unity's RaycastAll is an instance method called on an
        /// EventSystem.
        /// </summary>
        public static void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in s_RaycastersSnapshot())
                if (!r.m_Destroyed && r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        static BaseRaycaster[] s_RaycastersSnapshot() => BaseRaycaster.s_Raycasters.ToArray();

        static int Compare(RaycastResult lhs, RaycastResult rhs)
        {
            // When the modules differ, Unity first ranks them by their event cameras' depth if
            // both cameras exist; this comparer skips that step.
            if (!ReferenceEquals(lhs.module, rhs.module))
            {
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
                    return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
            }
            if (lhs.sortingLayer != rhs.sortingLayer) return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
            if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.depth != rhs.depth && ReferenceEquals(lhs.module, rhs.module)) return rhs.depth.CompareTo(lhs.depth);
            if (lhs.distance != rhs.distance) return lhs.distance.CompareTo(rhs.distance);
            return lhs.index.CompareTo(rhs.index);
        }
    }
}
