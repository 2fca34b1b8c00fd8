/*
 * Lays out a small, reused set of item views in a grid of totalCellOnRow columns inside a content
 * rect tall enough for every row, and moves and re-indexes those views as the vertical scrollbar
 * moves. Initialize sizes the container, works out how many cells the mask shows plus two buffer
 * rows, and places only that many items. ScrollBarChanged then turns the scroll position into a
 * first data index and rotates the same items through it. Awake subscribes to the scrollbar, but
 * mOptimizedTotal stays 0 until Initialize has run, which keeps scrolling inert until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

public class OptimizedVerticalScrollView : MonoBehaviour
{
    public ScrollRect scrollView;
    public RectTransform container;
    public Mask mask;
    public OptimizedScrollItem prefab;
    public float spacing;
    public int total = 1;
    public int totalCellOnRow = 1;

    private RectTransform mMaskRect;
    private List<RectTransform> mListItemRect = new List<RectTransform>();
    private List<OptimizedScrollItem> mListItem = new List<OptimizedScrollItem>();

    private int mTotalVisible;
    private int mTotalBuffer = 2;
    private float mHalftSizeContainer;
    private float mPrefabSizeY;
    private float mPrefabSizeX;
    private int mOptimizedTotal;

    private Vector3 mStartPos;
    private Vector3 mOffsetVec;

    private void Awake()
    {
        scrollView.verticalScrollbar.onValueChanged.AddListener(ScrollBarChanged);
    }

    private void Start()
    {

    }

    public virtual void Initialize(int pTotalItems)
    {
        // A second call with the same count does nothing; the first call always builds.
        if (pTotalItems == this.total && this.mOptimizedTotal > 0)
        {
            return;
        }

        mListItemRect = new List<RectTransform>();
        if (mListItem == null || mListItem.Count == 0)
        {
            mListItem = new List<OptimizedScrollItem>();
            mListItem.Prepare(this.prefab, this.container, 5);
            this.prefab.SetActive(false);
        }
        else
        {
            mListItem.Free(this.container);
        }

        this.total = pTotalItems;
        this.container.anchoredPosition3D = new Vector3(0f, 0f, 0f);

        if (mMaskRect == null)
        {
            mMaskRect = mask.GetComponent<RectTransform>();
        }

        // The cell size is read from the first pooled item, and spacing is added on both axes so
        // each step includes the gap. For example, a 100x50 item with spacing 10 gives steps of
        // 110 by 60.
        Vector2 itemSize = mListItem[0].GetComponent<RectTransform>().rect.size;
        this.mPrefabSizeY = itemSize.y + spacing;
        this.mPrefabSizeX = itemSize.x + spacing;
        // Height is rows times step. With total 7 and 3 per row that is ceil(7/3) = 3 rows, so 180
        // for a 60 step.
        this.container.sizeDelta = new Vector2(mPrefabSizeX * totalCellOnRow, mPrefabSizeY * Mathf.CeilToInt(this.total * 1f / totalCellOnRow));
        this.mHalftSizeContainer = this.container.rect.size.y * 0.5f;
        // Counts whole rows, rounding a partial row up. A 200-high mask with a 60 step gives
        // ceil(3.33) = 4 rows, which is 12 cells for 3 per row.
        this.mTotalVisible = Mathf.CeilToInt(mMaskRect.rect.size.y / mPrefabSizeY) * totalCellOnRow;
        this.mTotalBuffer = 2 * totalCellOnRow;
        this.mOffsetVec = Vector3.down;
        // The container has just been reset to 0, so this is half the container height up, then
        // half an item down: the centre of the first row at the container's top.
        this.mStartPos = this.container.anchoredPosition3D - this.mOffsetVec * this.mHalftSizeContainer + this.mOffsetVec * (itemSize.y * 0.5f);
        // The pool is capped at total, so a short list creates no unused cells.
        this.mOptimizedTotal = Mathf.Min(this.total, this.mTotalVisible + this.mTotalBuffer);

        for (int i = 0; i < this.mOptimizedTotal; i++)
        {
            int column = i % totalCellOnRow;
            int row = Mathf.FloorToInt(i * 1f / totalCellOnRow);
            var item = mListItem.Obtain(container);
            RectTransform itemRect = item.GetComponent<RectTransform>();
            itemRect.anchoredPosition3D = this.mStartPos + this.mOffsetVec * row * this.mPrefabSizeY;
            // X puts column centres across the container, whose width is exactly stepX times
            // totalCellOnRow. With a 110 step and 3 columns, the centres are -110, 0 and 110.
            itemRect.anchoredPosition3D = new Vector3(-container.rect.size.x / 2 + column * mPrefabSizeX + mPrefabSizeX * 0.5f, itemRect.anchoredPosition3D.y, itemRect.anchoredPosition3D.z);
            this.mListItemRect.Add(itemRect);

            item.SetActive(true);
            item.UpdateContent(i);
        }

        prefab.gameObject.SetActive(false);

        // If the container is centred on the mask, moving it down by the difference of their
        // half-heights lines up their top edges, so row 0 starts visible.
        this.container.anchoredPosition3D += this.mOffsetVec * (this.mHalftSizeContainer - this.mMaskRect.rect.size.y * 0.5f);
    }

    public void ScrollBarChanged(float pNormPos)
    {
        if (this.mOptimizedTotal <= 0)
        {
            return;
        }

        // Unity's vertical scrollbar reads 1 at the top. Flipping it makes 0 the top, which
        // matches row 0.
        pNormPos = 1f - pNormPos;
        // For example, total 100, 12 visible and position 0.5 give ceil(44) = 44. The begin index
        // is then 44 minus a 6-cell buffer, which is 38.
        int currentIndex = Mathf.CeilToInt(pNormPos * (total - mTotalVisible));
        int begin = Mathf.Max(0, currentIndex - mTotalBuffer);

        // Slot s always receives an index congruent to s modulo the pool size. With a pool of 18
        // and begin 38, slots 2 to 17 get 38 to 53 and slots 0 and 1 get 54 and 55. Items that
        // stay on screen therefore keep their slot. When the pool is full size, the last index
        // assigned is at most total-1.
        int loopIndexHead = begin % this.mOptimizedTotal;
        int indexActual = begin;
        for (int i = loopIndexHead; i < this.mOptimizedTotal; i++)
        {
            MoveItemByIndex(this.mListItemRect[i], indexActual);
            mListItem[i].UpdateContent(indexActual);

            indexActual++;
        }

        for (int i = 0; i < loopIndexHead; i++)
        {
            MoveItemByIndex(this.mListItemRect[i], indexActual);
            mListItem[i].UpdateContent(indexActual);

            indexActual++;
        }
    }

    /// <summary>
    /// Uses the same row and column placement as the loop in Initialize, so recycled items line up
    /// with the first layout.
    /// </summary>
    private void MoveItemByIndex(RectTransform item, int index)
    {
        int column = index % totalCellOnRow;
        int row = Mathf.FloorToInt(index * 1f / totalCellOnRow);
        item.anchoredPosition3D = this.mStartPos + this.mOffsetVec * row * this.mPrefabSizeY;
        item.anchoredPosition3D = new Vector3(-container.rect.size.x / 2 + column * mPrefabSizeX + mPrefabSizeX * 0.5f, item.anchoredPosition3D.y, item.anchoredPosition3D.z);
    }

    /// <summary>
    /// Returns the pooled list itself, so callers see items in slot order, not data order.
    /// </summary>
    public List<OptimizedScrollItem> GetListItem()
    {
        return this.mListItem;
    }
}
