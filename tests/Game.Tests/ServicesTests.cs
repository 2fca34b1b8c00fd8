using System.Linq;
using Billing;
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ServicesTests : EngineTest
	{
		public ServicesTests()
		{
			RGame.newInstance();
			GameData.newInstance();
		}

		public override void Dispose()
		{
			BillingService.answerPaid = false;
			base.Dispose();
		}

		// Buys the item, checks that exactly one callback came, and returns its argument.
		private string buyPack(ShopItemData pItem, out bool pSucceeded)
		{
			bool? result = null;
			string answer = null;
			GamePaymentListener listener = new GamePaymentListener();
			listener.onBuySuccessed = (string p) => { Assert.Null(result); result = true; answer = p; };
			listener.onBuyFailed = (string m) => { Assert.Null(result); result = false; answer = m; };
			GamePayment.getInstance().purchase(pItem.iapPackage, listener);
			Assert.NotNull(result);
			pSucceeded = result.Value;
			return answer;
		}

		[Fact]
		public void PaidPurchaseGrantsThePackAndRaisesBothEvents()
		{
			BillingService.answerPaid = true;
			ShopPackageData pack = GameData.getInstance().shopItemsGroup.getLimitedPackById(4);
			int purchasedEvents = 0, packEvents = 0;
			RGame.addListener<PurchasedShopItemEvent>(e => { Assert.Same(pack, e.itemData); purchasedEvents++; });
			pack.onPurchasedEvent += () => { Assert.True(skin108().unlocked); packEvents++; };

			bool succeeded;
			Assert.Equal(pack.iapPackage, buyPack(pack, out succeeded));

			Assert.True(succeeded);
			Assert.True(skin108().unlocked);
			Assert.True(pack.outOfDeal());
			Assert.Equal(1, purchasedEvents);
			Assert.Equal(1, packEvents);
		}

		[Fact]
		public void UnpaidPurchaseGrantsNothingAndFails()
		{
			ShopPackageData pack = GameData.getInstance().shopItemsGroup.getLimitedPackById(4);
			int events = 0;
			RGame.addListener<PurchasedShopItemEvent>(e => events++);
			pack.onPurchasedEvent += () => events++;

			bool succeeded;
			buyPack(pack, out succeeded);

			Assert.False(succeeded);
			Assert.False(skin108().unlocked);
			Assert.False(pack.outOfDeal());
			Assert.Equal(0, events);
		}

		// Pack 4's reward.
		private static SkinData skin108()
		{
			return GameData.getInstance().skinsGroup.getDataById<SkinData>(108);
		}

		[Fact]
		public void HighlightFlashesOnceAndCancelStopsIt()
		{
			Image bloom = new GameObject("bloom").AddComponent<Image>();
			bloom.color = new Color(1f, 1f, 1f, 0f);
			bool completed = false;
			FXController.SingleHightLight(bloom, 0.5f, () => completed = true);
			FrameDriver.Run(0.25f);
			Assert.True(bloom.color.a > 0.8f);
			FrameDriver.Run(0.5f);
			Assert.True(completed);
			Assert.Equal(0f, bloom.color.a, 3);

			completed = false;
			int id = FXController.SingleHightLight(bloom, 0.5f, () => completed = true);
			FrameDriver.Run(0.1f);
			LeanTween.cancel(id);
			float alpha = bloom.color.a;
			FrameDriver.Run(1f);
			Assert.False(completed);
			Assert.Equal(alpha, bloom.color.a);
		}

		[Fact]
		public void UISoundPlaysOnlyWhileSoundIsEnabled()
		{
			GameObject root = new GameObject("audio");
			AudioClip rankUp = new AudioClip { name = "card_rank_up" };
			root.AddComponent<SoundsCollection>().clips = new AudioClip[] { null, null, rankUp };
			SoundManager manager = root.AddComponent<SoundManager>();

			SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
			Assert.False(playing(root, rankUp));

			manager.setSoundEnable(true);
			SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
			Assert.True(playing(root, rankUp));
		}

		private static bool playing(GameObject pRoot, AudioClip pClip)
		{
			return Enumerable.Range(0, pRoot.transform.childCount)
				.Select(i => pRoot.transform.GetChild(i).GetComponent<AudioSource>())
				.Any(s => s.clip == pClip && s.isPlaying);
		}
	}
}
