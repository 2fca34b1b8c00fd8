/*
 * Fills one row of the leaderboard reward table. Refresh asks mLeaderboardPanel for the reward
 * group at mIndex as a key and a list of rewards. It maps the key to a rank title, plus a medal
 * sprite for the top three, and then builds one reward icon per list entry inside mRewardsContain.
 * The row is highlighted when the player's current world boss rank record has a reward group id
 * equal to the key. A null list hides the icon and title and frees the reward icons. Any exception
 * thrown inside Refresh is caught and ignored, so the row keeps whatever had been set up to that
 * point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class LeaderboardRewardLine : OptimizedScrollItem
    {
        [SerializeField] LeaderboardPanel mLeaderboardPanel;
        [SerializeField] Image mImgRankIcon;
        [SerializeField] Text mTxtRank;

        [SerializeField] RectTransform mRewardsContain;
        [SerializeField] Image mHightLight;
        [SerializeField] List<FullIcon> mImgRewardIcons = new List<FullIcon>();


        public override void UpdateContent(int pIndex)
        {
            base.UpdateContent(pIndex);

            Refresh();
        }

        public override void Refresh()
        {
            try
            {
                // Key is the reward group id and Value the list of rewards for it. Only the null
                // check on Value decides which branch fills the row.
                var rankReward = mLeaderboardPanel.getRewardOfRank(mIndex);

                if (rankReward.Value != null)
                {
                    // The scale is reset first because only group 1 enlarges the icon; otherwise a
                    // group-1 scale would carry over to this row.
                    mImgRankIcon.transform.localScale = Vector2.one;
                    Sprite rankSprite = null;
                    string rankTitle = string.Empty;

                    // Keys 1 to 3 set both a sprite and a title, keys 4 to 9 set only a title, and
                    // any other key leaves the title empty with no sprite.
                    switch (rankReward.Key)
                    {
                        case 1:
                            {
                                rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop1");
                                rankTitle = "Top 1";
                                mImgRankIcon.transform.localScale = Vector2.one * 1.2f;
                                break;
                            }
                        case 2:
                            {
                                rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop2");
                                rankTitle = "Top 2";
                                break;
                            }
                        case 3:
                            {
                                rankSprite = SpritesCollection.instance.GetRankSprite("iconRankTop3");
                                rankTitle = "Top 3";
                                break;
                            }
                        case 4:
                            {
                                rankTitle = "Top 4-10";
                                break;
                            }
                        case 5:
                            {
                                rankTitle = "Top 11-100";
                                break;
                            }
                        case 6:
                            {
                                rankTitle = "Top 10%";
                                break;
                            }
                        case 7:
                            {
                                rankTitle = "Top 25%";
                                break;
                            }
                        case 8:
                            {
                                rankTitle = "Top 50%";
                                break;
                            }
                        case 9:
                            {
                                rankTitle = "Participate";
                                break;
                            }
                    }

                    if (rankSprite != null)
                    {
                        mImgRankIcon.sprite = rankSprite;
                    }
                    // The icon is shown only for groups 1 to 3, the only ones that set a sprite.
                    mImgRankIcon.enabled = rankSprite != null;

                    mTxtRank.enabled = true;
                    mTxtRank.text = rankTitle;
                    // The container is deactivated here, while the icons are rebuilt, and
                    // activated again after the loop.
                    mRewardsContain.gameObject.SetActive(false);

                    // Free is called on the icon list before the loop obtains one icon per entry
                    // of Value under mRewardsContain.
                    mImgRewardIcons.Free();

                    for (int j = 0; j < rankReward.Value.Count; j++)
                    {
                        var wbReward = rankReward.Value[j];

                        var rewardIcon = mImgRewardIcons.Obtain(mRewardsContain, null);
                        rewardIcon.gameObject.gameObject.SetActive(true);

                        // The amount is formatted with "#", which gives no digits for zero. For
                        // example, 250 becomes "250" and 0 becomes an empty label.
                        rewardIcon.setIcon(LogicGeneral.getRewardIcon(wbReward.reward_type, wbReward.reward_id), wbReward.reward_amount.ToString("#"));
                    }

                    mRewardsContain.SetActive(true);

                    // With ?. a missing curWbPlayerRank gives null, which never equals the key, so
                    // no row is highlighted in that case.
                    if(GameData.getInstance().onlineEventGroup.curWbPlayerRank?.id_reward_group == rankReward.Key) {
                        mHightLight.gameObject.SetActive(true);
                    } else {
                        mHightLight.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // With no rewards, the icon and title are hidden and the icons freed; the
                    // highlight and the container keep their previous active state.
                    mImgRankIcon.enabled = false;
                    mTxtRank.enabled = false;
                    mImgRewardIcons.Free();
                }
            } catch { }
        }
    }
}
