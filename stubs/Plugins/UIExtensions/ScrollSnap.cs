// Stand-in for the UI extensions library's ScrollSnap: it snaps the scroll view on its object to one
// cell of its content. MoveToIndex keeps the index and scrolls the ScrollRect on the same object so
// that the cell with that index (a child of the content, cells side by side) is in view.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public int actualIndex;
        public int cellIndex;

        public void MoveToIndex(int index)
        {
            actualIndex = index;
            cellIndex = index;
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            if (scrollRect == null || scrollRect.content == null) return;
            int cells = scrollRect.content.childCount;
            scrollRect.horizontalNormalizedPosition = cells > 1 ? Mathf.Clamp01((float)index / (cells - 1)) : 0f;
        }
    }
}
