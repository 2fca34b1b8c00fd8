/*
 * Fills one row of the leaderboard list. UpdateContent hands the index to the base class and then
 * calls Refresh. Refresh picks a stripe color from the parity of mIndex, asks mLeaderboardPanel
 * for the entry at that index and passes it to setInfo. setInfo writes the rank icon, rank text,
 * name and formatted score, or hides all four when the entry is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class LeaderboardPlayerInfo : OptimizedScrollItem
    {
        [SerializeField] LeaderboardPanel mLeaderboardPanel;
        [SerializeField] Image mImgRankIcon;
        [SerializeField] Text mTxtRank;
        [SerializeField] Text mTxtName;
        [SerializeField] Text mTxtScore;
        [SerializeField] Image mImgBackground;
        [SerializeField] Color mLightColor;
        [SerializeField] Color mDarkColork;


        public override void UpdateContent(int pIndex)
        {
            base.UpdateContent(pIndex);

            Refresh();
        }

        public void setInfo(Server.WBLeaderboardResult pInfo)
        {
            if (pInfo != null) {
                Sprite rankSprite = null;
                // Only ranks 1 to 3 get a medal sprite. Any other rank, including 0 or a negative
                // value, leaves rankSprite null, so the icon is disabled below.
                if (pInfo.rank == 1) {
                    rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop1");
                } else if (pInfo.rank == 2) {
                    rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop2");
                } else if (pInfo.rank == 3) {
                    rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop3");
                }

                // The sprite is replaced only when one was found; otherwise the old sprite stays
                // on the Image, but the next step disables the image.
                if(rankSprite != null) {
                    mImgRankIcon.sprite = rankSprite;
                }
                mImgRankIcon.enabled = rankSprite != null;
                // Rank 1 is drawn 20% larger. Every other rank resets the scale to one so an
                // earlier rank-1 scale does not stay on this object.
                mImgRankIcon.transform.localScale = pInfo.rank == 1 ? Vector2.one * 1.2f : Vector2.one;

                mTxtRank.enabled = true;
                // A rank of 0 or below shows "--". For example, rank 0 gives "--" and rank 7 gives
                // "7".
                mTxtRank.text = pInfo.rank > 0 ? pInfo.rank.ToString() : "--";

                mTxtName.enabled = true;
                mTxtName.text = pInfo.displayName;

                mTxtScore.enabled = true;
                // The score comes in two fields, score_readable and score_pow. BigNumberAlpha
                // combines them and GetKKKString produces the display text.
                mTxtScore.text = new ralderix.BigNumberAlpha(pInfo.score_readable, pInfo.score_pow).GetKKKString();
            } else {
                // A null entry hides the four elements without clearing them, so their last text
                // stays on the components but is not drawn.
                mImgRankIcon.enabled = false;
                mTxtRank.enabled = false;
                mTxtName.enabled = false;
                mTxtScore.enabled = false;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Even indices get mDarkColork and odd ones mLightColor, so index 0 is dark, 1 is
            // light, 2 is dark again.
            if(mIndex % 2 == 0) {
                mImgBackground.color = mDarkColork;
            } else {
                mImgBackground.color = mLightColor;
            }

           var playerInfo = mLeaderboardPanel.getPlayerInfo(mIndex);
            setInfo(playerInfo);
        }
    }
}
