// Stand-in for Mosframe's DynamicScrollView (in this app's customised form, rows get their data item): a vertical list with one row per data item, copied from the prototype under the content and filled through IDynamicScrollViewItem.onUpdateItem.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mosframe
{
    public interface IDynamicScrollViewItem
    {
        void onUpdateItem(int index, DynamicScrollViewData data);
    }

    public class DynamicScrollViewData
    {
        /// <summary>The row's height; 0 keeps the prototype's height.</summary>
        public float itemSize;
        public virtual void SetItemSize() { }
    }

    public class DynamicScrollView : MonoBehaviour
    {
        /// <summary>The row copied for each item when Initialize() is given none.</summary>
        public RectTransform itemPrototype;

        List<DynamicScrollViewData> dataList;
        readonly List<RectTransform> rows = new List<RectTransform>();
        readonly List<float> offsets = new List<float>();
        RectTransform rowParent;

        /// <summary>The items shown, one row each; null until first set. Setting it (even the same list again) refreshes every row.</summary>
        public List<DynamicScrollViewData> DataList
        {
            get { return dataList; }
            set { dataList = value; Refresh(); }
        }

        /// <summary>The content the rows go under: the ScrollRect's content when this object has one, else this object.</summary>
        RectTransform Content
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                return scroll != null && scroll.content != null ? scroll.content : (RectTransform)transform;
            }
        }

        /// <summary>The prototype is only a template: it is never shown itself.</summary>
        void Awake() { if (itemPrototype != null) itemPrototype.gameObject.SetActive(false); }

        public void Initialize() { Initialize(itemPrototype); }

        /// <summary>Starts over with this prototype (hidden, as it is only a template): the old rows go, a row per item is made again.</summary>
        public void Initialize(RectTransform prototype)
        {
            if (prototype != null) itemPrototype = prototype;
            if (itemPrototype != null) itemPrototype.gameObject.SetActive(false);
            foreach (RectTransform row in rows)
            {
                if (row == null) continue;
                row.gameObject.SetActive(false);
                Destroy(row.gameObject);
            }
            rows.Clear();
            rowParent = Content;
            if (rowParent != transform) rowParent.anchoredPosition = new Vector2(rowParent.anchoredPosition.x, 0f);
            Refresh();
        }

        void Refresh()
        {
            if (itemPrototype == null) return;
            if (rowParent == null) rowParent = Content;
            int count = dataList == null ? 0 : dataList.Count;
            rows.RemoveAll(r => r == null);
            while (rows.Count > count)
            {
                RectTransform extra = rows[rows.Count - 1];
                rows.RemoveAt(rows.Count - 1);
                extra.gameObject.SetActive(false);
                Destroy(extra.gameObject);
            }
            while (rows.Count < count)
            {
                RectTransform row = Instantiate(itemPrototype, rowParent, false);
                row.name = itemPrototype.name + "_" + rows.Count;
                rows.Add(row);
            }
            for (int i = 0; i < count; i++)
            {
                rows[i].gameObject.SetActive(true);
                foreach (IDynamicScrollViewItem item in rows[i].GetComponents<IDynamicScrollViewItem>()) item.onUpdateItem(i, dataList[i]);
            }
            Layout();
        }

        /// <summary>Stacks the rows from the top, each as high as its item's size, and makes the content as high as all of them.</summary>
        void Layout()
        {
            offsets.Clear();
            float y = 0f;
            for (int i = 0; i < rows.Count; i++)
            {
                float size = dataList[i].itemSize > 0f ? dataList[i].itemSize : itemPrototype.sizeDelta.y;
                RectTransform row = rows[i];
                row.sizeDelta = new Vector2(row.sizeDelta.x, size);
                row.anchoredPosition = new Vector2(itemPrototype.anchoredPosition.x, -y - size * (1f - row.pivot.y));
                offsets.Add(y);
                y += size;
            }
            if (rowParent != null && rowParent != transform) rowParent.sizeDelta = new Vector2(rowParent.sizeDelta.x, y);
        }

        /// <summary>Scrolls so that the item's row is at the top, as far as the content allows.</summary>
        public void scrollByItemIndex(int index)
        {
            if (rowParent == null || rowParent == transform || index < 0 || index >= offsets.Count) return;
            ScrollRect scroll = GetComponent<ScrollRect>();
            float view = scroll != null ? scroll.viewRect.rect.height : ((RectTransform)transform).rect.height;
            float y = Mathf.Clamp(offsets[index], 0f, Mathf.Max(0f, rowParent.sizeDelta.y - view));
            rowParent.anchoredPosition = new Vector2(rowParent.anchoredPosition.x, y);
        }

        /// <summary>The view was resized: the rows are laid out again.</summary>
        public void ParentSizeChanged()
        {
            rows.RemoveAll(r => r == null);
            if (itemPrototype != null && dataList != null && rows.Count == dataList.Count) Layout();
        }
    }
}
