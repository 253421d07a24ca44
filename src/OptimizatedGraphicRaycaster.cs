using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;

[AddComponentMenu("Event/Optimizated Graphic Raycaster")]
[RequireComponent(typeof(Canvas))]
public class OptimizatedGraphicRaycaster : BaseRaycaster
{
    /// <summary>
    /// -1 sets every bit of the LayerMask, so by default the blocking raycasts test all layers.
    /// </summary>
    protected const int kNoEventMaskSet = -1;
    
    /// <summary>
    /// What type of objects should block raycasting events.
    /// </summary>
    public enum BlockingObjects
    {
        None = 0,
        TwoD = 1,
        ThreeD = 2,
        All = 3,
    }


    /// <summary>
    /// FormerlySerializedAs keeps values that scenes and prefabs saved under the older field names.
    /// </summary>
    [FormerlySerializedAs("ignoreReversedGraphics")]
    [SerializeField]
    private bool m_IgnoreReversedGraphics = true;

    [FormerlySerializedAs("blockingObjects")]
    [SerializeField]
    private BlockingObjects m_BlockingObjects = BlockingObjects.None;

    [SerializeField]
    protected LayerMask m_BlockingMask = kNoEventMaskSet;

    private Canvas m_Canvas;
    /// <summary>
    /// GetComponent runs only on the first access. After that the cached reference is returned,
    /// even if it was null.
    /// </summary>
    private bool canvasSet = false;

    /// <summary>
    /// Priority of the raycaster based upon sort order.
    /// </summary>
    /// <returns>
    /// The sortOrder priority.
    /// </returns>
    public override int sortOrderPriority
    {
        get
        {
            // We need to return the sorting order here as distance will all be 0 for overlay.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return canvas.sortingOrder;

            return base.sortOrderPriority;
        }
    }

    /// <summary>
    /// Priority of the raycaster based upon renderer sorting layer and order.
    /// </summary>
    /// <returns>
    /// The renderOrder priority.
    /// </returns>
    public override int renderOrderPriority
    {
        get
        {
            // We need to return the sorting order here as distance will all be 0 for overlay.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return canvas.renderOrder;

            return base.renderOrderPriority;
        }
    }

    /// <summary>
    /// Flag to ignore reversed graphics.
    /// </summary>
    public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }

    /// <summary>
    /// What objects should block.
    /// </summary>
    public BlockingObjects blockingObjects { get { return m_BlockingObjects; } set { m_BlockingObjects = value; } }

    private Canvas canvas
    {
        get
        {
            if (canvasSet)
                return m_Canvas;

            m_Canvas = GetComponent<Canvas>();
            canvasSet = true;
            return m_Canvas;
        }
    }
    
    /// <summary>
    /// Both lists are reused on every event to avoid allocating. The static one is shared by all
    /// instances and is emptied at the end of each static Raycast.
    /// </summary>
    [NonSerialized]
    private List<Graphic> m_RaycastResults = new List<Graphic>();
    [NonSerialized] static readonly List<Graphic> s_SortedGraphics = new List<Graphic>();
    /// <summary>
    /// Perform a raycast into the screen and collect all graphics underneath it.
    /// </summary>
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        if (canvas == null)
            return;

        Vector2 pointerPosition;

        var eventCamera = this.eventCamera;

        // With no camera the pointer is scaled by the screen size into 0..1. For example, (960,
        // 540) on a 1920x1080 screen becomes (0.5, 0.5).
        if (eventCamera == null)
            pointerPosition = new Vector2(eventData.position.x / Screen.width, eventData.position.y / Screen.height);
        else
            pointerPosition = eventCamera.ScreenToViewportPoint(eventData.position);

        //  Discard events that are not part of this display so the user does not interact with multiple displays at once.
        if (pointerPosition.x < 0 || pointerPosition.x > 1 || pointerPosition.y < 0 || pointerPosition.y > 1)
            return;

        // MaxValue means nothing blocks, so every graphic passes the distance test unless a
        // physics hit lowers this value.
        float hitDistance = float.MaxValue;

        // Without a camera the ray keeps its default value. Distances are not computed from it in
        // that case, because the loop below forces them to 0.
        Ray ray = new Ray();

        if (eventCamera != null)
            ray = eventCamera.ScreenPointToRay(eventData.position);

        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && blockingObjects != BlockingObjects.None)
        {
            // Length of the blocking casts. With a camera it is the depth between the clip planes,
            // e.g. far 1000 minus near 0.3 gives 999.7.
            float distanceToClipPlane = 100.0f;

            if (eventCamera != null)
            {
                distanceToClipPlane = eventCamera.farClipPlane - eventCamera.nearClipPlane;
            }

            if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, distanceToClipPlane, m_BlockingMask))
                {
                    hitDistance = hit.distance;
                }
            }

            if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, distanceToClipPlane, m_BlockingMask);

                if (hit.collider != null)
                {
                    // fraction is the hit's share of the cast length, so 0.25 of 999.7 gives a
                    // distance of about 249.9.
                    hitDistance = hit.fraction * distanceToClipPlane;
                }
            }
        }

        m_RaycastResults.Clear();
        Raycast(canvas, eventCamera, eventData.position, m_RaycastResults);

        for (var index = 0; index < m_RaycastResults.Count; index++)
        {
            var go = m_RaycastResults[index].gameObject;
            bool appendGraphic = true;

            // Graphics whose forward faces away from the view are dropped. This includes edge-on
            // graphics, whose dot product is 0.
            if (ignoreReversedGraphics)
            {
                if (eventCamera == null)
                {
                    // If we dont have a camera we know that we should always be facing forward
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(Vector3.forward, dir) > 0;
                }
                else
                {
                    // If we have a camera compare the direction against the cameras forward.
                    var cameraFoward = eventCamera.transform.rotation * Vector3.forward;
                    var dir = go.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(cameraFoward, dir) > 0;
                }
            }

            if (appendGraphic)
            {
                float distance = 0;

                // Overlay graphics all get distance 0, so their order comes from
                // sortOrderPriority, renderOrderPriority and depth.
                if (eventCamera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                    distance = 0;
                else
                {
                    Transform trans = go.transform;
                    Vector3 transForward = trans.forward;
                    // Distance along the ray to the plane of the graphic: the projection of the
                    // origin-to-graphic offset divided by the projection of the ray direction.
                    distance = (Vector3.Dot(transForward, trans.position - ray.origin) / Vector3.Dot(transForward, ray.direction));

                    // Check to see if the go is behind the camera.
                    if (distance < 0)
                        continue;
                }

                // Graphics at or beyond the nearest blocker are not reported.
                if (distance >= hitDistance)
                    continue;

                var castResult = new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = m_RaycastResults[index].depth,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder
                };
                resultAppendList.Add(castResult);
            }
        }
    }

    /// <summary>
    /// See BaseRaycaster.Raycast.
    /// </summary>
    public override Camera eventCamera
    {
        get
        {
            // Returns null for Overlay, and for ScreenSpaceCamera without a world camera. Other
            // canvases fall back to Camera.main when no world camera is set.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
                return null;

            return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }
    }

    /// <summary>
    /// Perform a manual Raycast across all the registered GraphicRaycasters, their Canvases and associated Graphics.
    /// </summary>
    /// <param name="canvas">The Canvas to raycast against.</param>
    /// <param name="eventCamera">The camera being used for the raycast.</param>
    /// <param name="pointerPosition">The position being raycast.</param>
    /// <param name="results">List of Graphics intersecting the ray.</param>
    private static void Raycast(Canvas canvas, Camera eventCamera, Vector2 pointerPosition, List<Graphic> results)
    {
        IList<Graphic> foundGraphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
        for (int i = 0; i < foundGraphics.Count; ++i)
        {
            Graphic graphic = foundGraphics[i];
            // A graphic must be active, a raycast target, already drawn, contain the point, and
            // accept its own Raycast to be kept.
            if (!graphic.isActiveAndEnabled)
                continue;
            // -1 means it hasn't been processed by the canvas, which means it isn't actually drawn
            if (!graphic.raycastTarget || graphic.depth == -1)
                continue;
            if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, eventCamera))
                continue;
            if (graphic.Raycast(pointerPosition, eventCamera))
            {
                s_SortedGraphics.Add(graphic);
            }
        }

        // Sorts by depth in descending order, so the topmost graphic comes first. List.Sort is not
        // stable, so graphics with equal depths may come out in any order.
        s_SortedGraphics.Sort((g1, g2) => g2.depth.CompareTo(g1.depth));
        for (int i = 0; i < s_SortedGraphics.Count; ++i)
            results.Add(s_SortedGraphics[i]);

        // Leaves the shared static list empty for the next call.
        s_SortedGraphics.Clear();
    }
}
