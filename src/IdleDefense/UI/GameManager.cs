using System;
using ralderix;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
	/// <summary>
	/// The game's bootstrap. Its start makes RGame, loads the save, turns sound on, signs the player
	/// in to the server, initializes MenuUI's panels and the HUD, then offers the starter-pack
	/// shortcut once the server time is known and the Christmas one once the config is too.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		public static GameManager instance;

		[SerializeField]
		GameUI mGameUI;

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
			if (mShortcutsOffered) return;
			mShortcutsOffered = true;
			// RServer asks for the config (the Christmas window) only after raising the time.
			WaitUtil.Start(mGameUI.ShowChristmasNotification, () => GameConfig.christmasDateEnd != DateTime.MinValue);
			mGameUI.checkToShowStarterPackButton(100f);
		}
	}
}
