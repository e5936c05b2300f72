/*
 * Lets the user resize a panel by dragging this handle, and swaps the mouse cursor while the
 * pointer hovers over it. Begin-drag records the panel size and the pointer position in the
 * panel's local space. Each drag event adds the pointer offset to that recorded size and clamps
 * the result between minSize and the root window's size. Cursor changes are skipped while this
 * object is the pressed one, and end-drag restores the default cursor if the pointer has left the
 * handle. Enabling the component clamps the current size once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Torsatra.UI
{
    public class ResizePanel : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IEndDragHandler, IBeginDragHandler
    {
        [SerializeField] private RectTransform panelRectTransform;
        [SerializeField] private RectTransform rootWindowRectTransform;

        [SerializeField] private Texture2D cursor;
        [SerializeField] private Vector2 minSize = new Vector2(100, 100);

        private Vector2 cursorHotSpot;

        private Vector2 originalLocalPointerPosition;
        private Vector2 originalSizeDelta;

        /// <summary>
        /// Each drag step is computed from this baseline rather than from the previous step.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            originalSizeDelta = panelRectTransform.sizeDelta;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                panelRectTransform, eventData.position, eventData.pressEventCamera,
                out originalLocalPointerPosition);
        }

        public void OnDrag(PointerEventData data)
        {
            if (panelRectTransform == null)
            {
                return;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                panelRectTransform, data.position, data.pressEventCamera,
                out var localPointerPosition);
            // Local y grows upward, so dragging down gives a negative y that is negated to grow
            // the height. Moving 30 right and 20 down adds 30 to the width and 20 to the height.
            var offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
            var sizeDelta = originalSizeDelta + new Vector2(offsetToOriginal.x, -offsetToOriginal.y);

            // The panel cannot exceed the root window's current size or shrink below minSize.
            sizeDelta = new Vector2(
                Mathf.Clamp(sizeDelta.x, minSize.x, rootWindowRectTransform.rect.width),
                Mathf.Clamp(sizeDelta.y, minSize.y, rootWindowRectTransform.rect.height)
            );

            panelRectTransform.sizeDelta = sizeDelta;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Exit events during the drag left the resize cursor in place, so it is reset here
            // only if the drag ended outside this handle.
            if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), eventData.position))
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // While this object is pressed, enter and exit leave the cursor alone, so the resize
            // cursor stays for the whole drag.
            if (eventData.pointerPress != gameObject && cursor != null)
            {
                Cursor.SetCursor(cursor, cursorHotSpot, CursorMode.Auto);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (eventData.pointerPress != gameObject)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }

        private void Awake()
        {
            if (cursor != null)
            {
                // The hotspot sits at the texture's centre; without a cursor it stays at zero.
                cursorHotSpot = new Vector2(cursor.width * .5f, cursor.height * .5f);
            }
        }

        /// <summary>
        /// Brings a stored size back within the limits each time the panel is enabled.
        /// </summary>
        private void OnEnable()
        {
            ClampWindowSize();
        }

        private void ClampWindowSize()
        {
            if (panelRectTransform == null)
            {
                return;
            }

            var sizeDelta = new Vector2(
                Mathf.Clamp(panelRectTransform.sizeDelta.x, minSize.x, rootWindowRectTransform.rect.width),
                Mathf.Clamp(panelRectTransform.sizeDelta.y, minSize.y, rootWindowRectTransform.rect.height)
            );

            panelRectTransform.sizeDelta = sizeDelta;
        }

        private void ClampWindowSizeAsync()
        {
            StartCoroutine(DoActionAfterFrame(ClampWindowSize));
        }

        /// <summary>
        /// Waits for the end of the current frame before running the action; a null action ends the
        /// coroutine at once.
        /// </summary>
        private static System.Collections.IEnumerator DoActionAfterFrame(UnityEngine.Events.UnityAction action)
        {
            if (action == null)
            {
                yield break;
            }

            yield return new WaitForEndOfFrame();
            action.Invoke();
        }
    }
}
