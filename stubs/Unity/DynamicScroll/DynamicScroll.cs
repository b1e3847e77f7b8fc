// Stand-in for the dynamicscroll list library: a vertical list with one view per item, copied from a reference object under the scroll rect's content and filled through DynamicScrollObject.UpdateScrollObject.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace dynamicscroll
{
    public class DynamicScrollRect : ScrollRect { }

    /// <summary>A list row: gets its item and index each time the list changes.</summary>
    public class DynamicScrollObject<T> : MonoBehaviour
    {
        public virtual void UpdateScrollObject(T item, int index) { }
    }

    public class DynamicScroll<T, TView> where TView : DynamicScrollObject<T>
    {
        /// <summary>The gap between two views.</summary>
        public float spacing;

        DynamicScrollRect scrollRect;
        GameObject reference;
        readonly List<GameObject> views = new List<GameObject>();
        readonly List<float> offsets = new List<float>();
        float contentHeight;

        /// <summary>Makes the list show these items from the copied reference, scrolled to the start item.</summary>
        public void Initiate(DynamicScrollRect scrollRect, IList<T> infoList, int startIndex, GameObject objReference, bool createMoreIfNeeded = true)
        {
            foreach (GameObject view in views) if (view != null) { view.SetActive(false); Object.Destroy(view); }
            views.Clear();
            this.scrollRect = scrollRect;
            reference = objReference;
            ChangeList(infoList, startIndex, true);
        }

        /// <summary>Shows these items instead, a view each; scrolls to the start item when one is given, to the top when asked, else stays where it is.</summary>
        public void ChangeList(IList<T> infoList, int startIndex = -1, bool resetContentPosition = false)
        {
            if (scrollRect == null || reference == null) return;
            RectTransform content = scrollRect.content;
            int count = infoList == null ? 0 : infoList.Count;
            views.RemoveAll(v => v == null);
            while (views.Count > count)
            {
                GameObject extra = views[views.Count - 1];
                views.RemoveAt(views.Count - 1);
                extra.SetActive(false);
                Object.Destroy(extra);
            }
            while (views.Count < count)
            {
                GameObject copy = Object.Instantiate(reference, content, false);
                copy.name = reference.name + "_" + views.Count;
                views.Add(copy);
            }
            offsets.Clear();
            float y = 0f;
            for (int i = 0; i < count; i++)
            {
                views[i].SetActive(true);
                views[i].GetComponent<TView>()?.UpdateScrollObject(infoList[i], i);
                RectTransform rt = (RectTransform)views[i].transform;
                float height = rt.sizeDelta.y;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -y - height * (1f - rt.pivot.y));
                offsets.Add(y);
                y += height + spacing;
            }
            contentHeight = count > 0 ? y - spacing : 0f;
            if (content != null) content.sizeDelta = new Vector2(content.sizeDelta.x, contentHeight);
            if (startIndex >= 0 && startIndex < count) ScrollTo(offsets[startIndex]);
            else if (resetContentPosition) ScrollTo(0f);
            else if (content != null) ScrollTo(content.anchoredPosition.y);
        }

        /// <summary>Scrolls so that the given height of the list, less the margin, is at the top (as far as the content allows); the move lands at once.</summary>
        public void MoveToYPosition(float yPosition, float margin, int index, float duration)
        {
            ScrollTo(yPosition - margin);
        }

        void ScrollTo(float y)
        {
            RectTransform content = scrollRect.content;
            if (content == null) return;
            float max = Mathf.Max(0f, contentHeight - scrollRect.viewRect.rect.height);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Clamp(y, 0f, max));
        }
    }
}
