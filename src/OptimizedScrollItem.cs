using UnityEngine;

public class OptimizedScrollItem : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until the scroll view assigns a data index.
    /// </summary>
    protected int mIndex = -1;

    /// <summary>
    /// Called each time this view is reused for another data index.
    /// </summary>
    public virtual void UpdateContent(int pIndex)
    {
        mIndex = pIndex;
    }

    /// <summary>
    /// The data index shown, or -1 before the first UpdateContent.
    /// </summary>
    public int GetIndex()
    {
        return mIndex;
    }

    public virtual void Refresh()
    {

    }
}
