/*
 * Popup variant that shows the hero as a Spine animation and plays its own rank-up effect. setInfo
 * loads the hero's skeleton asset, applies the fillable white material with _FillPhase at 0 and
 * picks the skin named after the current rank. iEPlayRankUpFX flashes the model white, switches
 * the skin to the new rank, shows the same rank-up details as the base popup and then returns the
 * model to its idle loop.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class PurchaseCharacterPopupV2 : PurchaseCharacterPopup
    {
        [SerializeField]
        private SkeletonGraphic mAnimModel;

        private Material mFillableWhiteMat;

        private int mRankUpLeanId;

        /// <summary>
        /// The skin changes only when the skeleton has one named after the rank number; ranks
        /// without their own skin keep the current one.
        /// </summary>
        public void setSkin(int pRank)
        {
            if (mAnimModel.Skeleton.ContainSkin(pRank.ToString()))
                mAnimModel.Skeleton.SetSkin(pRank.ToString());
        }

        internal override void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            base.setInfo(pCharacterData, pDailyOfferIndex);

            mAnimModel.skeletonDataAsset = AssetsCollection.instance.GetHeroAnimaAsset(pCharacterData.getId());
            mAnimModel.Initialize(true);
            mAnimModel.material = AssetsCollection.instance.fillableWhiteMat;
            mFillableWhiteMat = AssetsCollection.instance.fillableWhiteMat;
            mFillableWhiteMat.SetFloat("_FillPhase", 0);
            mAnimModel.Play("idle", true);
            setSkin(pCharacterData.getCurrentRank());
        }

        /// <summary>
        /// Waits about 2.4 seconds in total: a 0.3 s fade of _FillPhase to 1 starts, and the
        /// rank-up effect plays after 0.2 s. After another 0.2 s the skin changes and a 2 s fade
        /// back to 0 begins. The bar resets after 0.35 s, idle2 starts after 1.15 s, and the skin
        /// is set once more after a final 0.5 s.
        /// </summary>
        protected override IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            // mRankUpLeanId is cancelled first so that a second rank-up does not leave two flash
            // tweens writing _FillPhase.
            LeanTween.cancel(mRankUpLeanId);
            mRankUpLeanId = LeanTween.value(0, 1, 0.3f)
                .setOnUpdate((float val) =>
                {
                    mFillableWhiteMat.SetFloat("_FillPhase", val);
                })
                .id;
            yield return new WaitForSeconds(0.2f);
            CanvasFX.playRankUpFX(mAnimModel.transform.position);
            yield return new WaitForSeconds(0.2f);
            setSkin(pRank);
            showRankUpAuraFX(true);

            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);

            SkillData newSkill = getNewSkill(pRank);
            if (newSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
            }
            else
                mImgSkillIcon.transform.parent.SetActive(false);

            CanvasFX.playStarFX(mRankUpAuraFX.transform.position);

            int leanId = LeanTween.value(1, 0, 2f).setOnUpdate((float val) =>
            {
                mFillableWhiteMat.SetFloat("_FillPhase", val);
            }).id;
            mLeanIds.Add(leanId);
            leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, null);
            mLeanIds.Add(leanId);

            yield return new WaitForSeconds(0.35f);

            int nextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(nextTarget, nextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, nextTarget);

            yield return new WaitForSeconds(1.15f);
            // idle2 plays once; its completion callback switches back to looping idle and fades
            // the aura out.
            mAnimModel.Play("idle2", false, (e) =>
            {
                mAnimModel.Play("idle", true);
                showRankUpAuraFX(false);
            });
            yield return new WaitForSeconds(0.5f);
            setSkin(pRank);
        }
    }
}
