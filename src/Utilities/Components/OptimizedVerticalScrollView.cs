/*
 * Virtualized list: rather than one object per entry, it places only enough pooled items to fill
 * the mask plus two rows of buffer, in a grid of totalCellOnRow columns inside a container sized
 * for every entry. Start subscribes to the vertical scrollbar and forces Initialize, which sizes
 * the container, positions the pooled items and gives each an index through UpdateContent. Each
 * scrollbar change goes to ScrollBarChanged, which turns the normalized position into a first
 * index and reassigns the items, as a ring, to consecutive indices via MoveItemByIndex.
 * ScrollBarChanged treats index i of mListItem and mListItemRect as the same slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace Utilities.Components
{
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
        /// <summary>
        /// Initialize overwrites this with two rows' worth of cells, 2 * totalCellOnRow.
        /// </summary>
        private int mTotalBuffer = 2;
        private int mTotalVisible;
        private float mHalftSizeContainer;
        private float mPrefabSizeY;
        private float mPrefabSizeX;
        /// <summary>
        /// Items actually placed: total capped at visible plus buffer, e.g. total 100, 5 visible
        /// rows of 1 column, buffer 2 gives 7.
        /// </summary>
        private int mOptimizedTotal;

        //container
        private Vector3 mStartPos;
        private Vector3 mOffsetVec;

        private List<RectTransform> mListItemRect = new List<RectTransform>();
        
        private List<OptimizedScrollItem> mListItem = new List<OptimizedScrollItem>();

        public Transform content
        {
            get { return scrollView.content; }
        }

        void Start()
        {
            scrollView.verticalScrollbar.onValueChanged.AddListener(ScrollBarChanged);

            Initialize(total, true);
        }

        public virtual void Initialize(int pTotalItems, bool pForce = false)
        {
            // Rebuilding is skipped when the count is unchanged, unless forced as Start does.
            if (!pForce && pTotalItems == total)
                return;

            mListItemRect = new List<RectTransform>();

            // An empty or missing pool is prepared from the prefab; otherwise Free is called on
            // the existing list with the container.
            if (mListItem == null || mListItem.Count == 0)
            {
                mListItem = new List<OptimizedScrollItem>();
                mListItem.Prepare(prefab, container.parent, 5);
            }
            else
            {
                mListItem.Free(container);
            }
            
            total = pTotalItems;
            container.anchoredPosition3D = new Vector3(0,0, 0);
    
            if(mMaskRect == null)
                mMaskRect = mask.GetComponent<RectTransform>();

            // Cell pitch comes from the first pooled item's size plus spacing on each axis, so the
            // pool must not be empty here.
            Vector2 itemSize = mListItem[0].GetComponent<RectTransform>().rect.size;
            mPrefabSizeY = itemSize.y + spacing;
            mPrefabSizeX = itemSize.x + spacing;

            // Height covers ceil(total / totalCellOnRow) rows but never less than the viewport;
            // e.g. total 10, 3 per row, pitch 50 gives 4 rows = 200.
            container.sizeDelta = new Vector2(mPrefabSizeX * totalCellOnRow, Mathf.Max(scrollView.viewport.rect.size.y, mPrefabSizeY * Mathf.CeilToInt(total * 1.0f / totalCellOnRow)));
            mHalftSizeContainer = container.rect.size.y*0.5f;
    
            // Rows that fit in the mask, rounded up, times columns; e.g. mask height 220 and pitch
            // 50 give 5 rows.
            mTotalVisible = Mathf.CeilToInt(mMaskRect.rect.size.y / mPrefabSizeY) * totalCellOnRow;
            mTotalBuffer = 2 * totalCellOnRow;
    
            mOffsetVec = Vector3.down;
            // Centre of the first row: from the container centre go up half the container height,
            // then down half an item; row n then sits n pitches further along mOffsetVec.
            mStartPos = container.anchoredPosition3D - mOffsetVec * mHalftSizeContainer + mOffsetVec * (itemSize.y * 0.5f);

            mOptimizedTotal = Mathf.Min(total, mTotalVisible + mTotalBuffer);

            for (int i = 0; i < mOptimizedTotal; i++)
            {
                int rowIndex = Mathf.FloorToInt(i * 1.0f / totalCellOnRow);
                
                OptimizedScrollItem item = mListItem.Obtain(container);
                
                RectTransform rectTransform = item.GetComponent<RectTransform>();
                rectTransform.anchoredPosition3D = mStartPos + mOffsetVec * rowIndex * mPrefabSizeY;

                if (totalCellOnRow > 1)
                {
                    int horIndex = i % totalCellOnRow;
                    // Columns start at the container's left edge, each centred in a cell of width
                    // mPrefabSizeX.
                    rectTransform.anchoredPosition3D = new Vector3(-container.rect.size.x / 2f + horIndex * mPrefabSizeX + mPrefabSizeX * 0.5f, rectTransform.anchoredPosition3D.y, rectTransform.anchoredPosition3D.z);
                }

                mListItemRect.Add(rectTransform);
            
                item.SetActive(true);
                item.UpdateContent(i);
            }

            prefab.gameObject.SetActive(false);
    
            // Moves the container by the difference of the half heights, so that with matching
            // centres its top lines up with the mask's top.
            container.anchoredPosition3D += mOffsetVec * (mHalftSizeContainer - mMaskRect.rect.size.y * 0.5f);
        }

        protected virtual void ScrollBarChanged(float pNormPos)
        {
            if (mOptimizedTotal <= 0)
                return;

            if (totalCellOnRow > 1)
            {
                // Inverted so that 0 means the top; the grid case adds 0.06, and the result is
                // clamped to 1 below.
                pNormPos = 1 - pNormPos + 0.06f;
            }
            else
            {
                pNormPos = 1 - pNormPos;
            }
            
            if (pNormPos > 1)
            {
                pNormPos = 1;
            }
            
            // E.g. pNormPos 0.5, total 100, 5 visible gives ceil(47.5) = 48, and start becomes 46
            // after subtracting a buffer of 2.
            int currentIndex = Mathf.CeilToInt(pNormPos * (total - mTotalVisible));
            int startIndex = Mathf.Max(0, currentIndex - mTotalBuffer);
            // Slots form a ring: slot startIndex % mOptimizedTotal gets startIndex and later slots
            // take the following indices, wrapping to slot 0; e.g. start 46, pool 7 gives head 4,
            // slots 4..6 take 46..48 and slots 0..3 take 49..52.
            int loopIndexHead = startIndex % mOptimizedTotal;
            int indexActual = startIndex;

            for (int i = loopIndexHead; i < mOptimizedTotal; i++)
            {
                MoveItemByIndex(mListItemRect[i], indexActual);
                mListItem[i].UpdateContent(indexActual);
                indexActual++;
            }

            for (int i = 0; i < loopIndexHead; i++)
            {
                MoveItemByIndex(mListItemRect[i], indexActual);
                mListItem[i].UpdateContent(indexActual);
                indexActual++;
            }
        }

        /// <summary>
        /// Places an item at the row and column of a data index, using the same layout arithmetic
        /// as Initialize.
        /// </summary>
        protected void MoveItemByIndex(RectTransform item, int index)
        {
            int rowIndex = Mathf.FloorToInt(index * 1.0f / totalCellOnRow);
            item.anchoredPosition3D = mStartPos + mOffsetVec * rowIndex * mPrefabSizeY;

            if (totalCellOnRow > 1)
            {
                int horIndex = index % totalCellOnRow;
                item.anchoredPosition3D = new Vector3(-container.rect.size.x / 2f + horIndex * mPrefabSizeX + mPrefabSizeX * 0.5f, item.anchoredPosition3D.y, item.anchoredPosition3D.z);
            }
        }

        /// <summary>
        /// Returns the live pool list itself, so changes to it affect the view.
        /// </summary>
        public List<OptimizedScrollItem> GetListItem()
        {
            return mListItem;
        }

        /// <summary>
        /// Each pooled item is re-filled with the index it reports through GetIndex, without being
        /// moved.
        /// </summary>
        public void RefreshVisible()
        {
            for (int i = 0; i < mListItem.Count; ++i)
            {
                mListItem[i].UpdateContent(mListItem[i].GetIndex());
            }
        }
    }

}
