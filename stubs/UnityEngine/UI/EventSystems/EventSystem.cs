// Stand-in for UnityEngine.EventSystems.EventSystem (engine): the current event system, its selected object and the UI objects under a screen point.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        // Every active graphic that takes raycasts and whose rectangle holds the point, topmost
        // (drawn last) first. Screen-space canvases: world positions are screen pixels.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> hits = new List<Graphic>();
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (g.isActiveAndEnabled && g.raycastTarget && Contains(g.rectTransform, eventData.position)
                    && CanvasGroup.AllowAbove(g.transform, true))
                {
                    hits.Add(g);
                }
            }
            hits.Sort((a, b) => DrawOrder(b.transform).CompareTo(DrawOrder(a.transform)));
            foreach (Graphic g in hits)
            {
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }

        private static bool Contains(RectTransform rt, Vector2 point)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return point.x >= corners[0].x && point.x <= corners[2].x && point.y >= corners[0].y && point.y <= corners[2].y;
        }

        // Depth-first position in the tree: later siblings and children are drawn over earlier ones.
        private static string DrawOrder(Transform t)
        {
            string order = "";
            for (; t != null; t = t.parent)
            {
                order = t.GetSiblingIndex().ToString("D6") + "/" + order;
            }
            return order;
        }
    }
}
