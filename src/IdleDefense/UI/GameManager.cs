using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	/// <summary>
	/// The game's bootstrap. Its start makes RGame, loads the save, turns sound on, signs the player
	/// in to the server, initializes MenuUI's panels and the HUD, then offers the Christmas and starter-pack shortcuts once the server time is known.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		public static GameManager instance;

		[SerializeField]
		GameUI mGameUI;

		// Chance in percent that the start offers the starter pack.
		[SerializeField]
		float mShowStarterPackPercent = 100f;

		// 0 is the normal idle game; any other value is a boss session.
		int mGameMode;

		bool mShortcutsOffered;

		public int currentStage
		{
			get
			{
				return LogicGeneral.calcStage(GameData.getInstance().getGamePlayGroup().getCurrentWave());
			}
		}

		void Awake()
		{
			instance = this;
		}

		void Start()
		{
			RGame.newInstance();
			GameData.newInstance();
			SoundManager.instance.setSoundEnable(true);
			RServer.login(null);
			MenuUI.instance.initializePanels();
			mGameUI.initialize();
			// After the HUD listens, so a start on a later day shows its new-day badge.
			GameData.getInstance().playTrackingGroup.checkNewDay(GameData.now());

			// Both shortcuts read the server time, which is null until the first getDate answers;
			// that answer may come within getCurrentTime, so the handler is hooked first.
			RServer.onReceivedServerTime += onReceivedServerTime;
			if (RServer.getCurrentTime().HasValue)
			{
				onReceivedServerTime(DateTime.MinValue);
			}
		}

		void OnDestroy()
		{
			RServer.onReceivedServerTime -= onReceivedServerTime;
		}

		public void startGame(int pMode)
		{
			mGameMode = pMode;
		}

		public int getCurrentGameMode()
		{
			return mGameMode;
		}

		void onReceivedServerTime(DateTime pTime)
		{
			RServer.onReceivedServerTime -= onReceivedServerTime;
			if (mShortcutsOffered) return;
			mShortcutsOffered = true;
			mGameUI.ShowChristmasNotification();
			mGameUI.checkToShowStarterPackButton(mShowStarterPackPercent);
		}
	}
}
