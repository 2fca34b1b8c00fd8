/*
 * Runs RServer against a local ServerHost on a port picked before any test starts. ServerAddress
 * uses a module initializer to take a free loopback port from the system and point SERVER_URL at
 * it. Each ServerTests instance starts its own server on that port and sets the player environment
 * variables, and Dispose stops the server and clears them. call turns RServer's callback methods
 * into return values by stepping frames until the callback has run. Its two-argument overload
 * packs (ok, value) into a tuple.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServer;
using IdleDefense;
using IdleDefense.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Points RServer at a free local port before anything can read RServer.URL_MAIN, so no test
	/// ever calls the fixed address.
	/// </summary>
	static class ServerAddress
	{
		public static int port;

		[ModuleInitializer]
		internal static void init()
		{
			// Binding to port 0 lets the system choose a free port; the probe is stopped at once
			// so the server can bind to it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// Set before any test can read RServer.URL_MAIN.
			Environment.SetEnvironmentVariable("SERVER_URL", "http://127.0.0.1:" + port + "/frontend");
		}
	}

	/// <summary>
	/// RServer against the game-server stand-in, a fresh one per test on ServerAddress.port.
	/// </summary>
	public class ServerTests : EngineTest
	{
		readonly ServerHost mServer = new ServerHost();

		public ServerTests()
		{
			mServer.Start(ServerAddress.port);
			Environment.SetEnvironmentVariable("PLAYER_ID", "player-a");
			Environment.SetEnvironmentVariable("PLAYER_NAME", "Ann");
		}

		public override void Dispose()
		{
			// The server stops before the base class is disposed.
			mServer.Stop();
			Environment.SetEnvironmentVariable("PLAYER_ID", null);
			Environment.SetEnvironmentVariable("PLAYER_NAME", null);
			base.Dispose();
		}

		/// <summary>
		/// The callback may run on a later frame, so frames are stepped until it has stored its
		/// result.
		/// </summary>
		static T call<T>(Action<Action<T>> pCall)
		{
			bool done = false;
			T result = default;
			pCall(r => { result = r; done = true; });
			stepUntil(() => done);
			return result;
		}

		static (bool ok, T value) call<T>(Action<Action<bool, T>> pCall)
		{
			// Adapts a two-argument callback to the one-argument form by packing both values into
			// a tuple.
			return call<(bool, T)>(pDone => pCall((ok, value) => pDone((ok, value))));
		}

		static int login(string pPlayer)
		{
			// RServer takes the player from PLAYER_ID, and the id it is given ends up in
			// FreeData.playerId.
			Environment.SetEnvironmentVariable("PLAYER_ID", pPlayer);
			Assert.True(call<bool>(pDone => RServer.login(pDone)));
			return FreeData.playerId;
		}

		[Fact]
		public void serverTimeRunsOnFromTheServerDate()
		{
			Assert.True(call<bool>(pDone => RServer.getDate(pDone)));
			var start = RServer.getCurrentTime().Value;
			// The server's date must be within 5 s of the local clock, and 60 s of frames must
			// move it on by about 60.
			Assert.InRange((start - DateTime.Now).TotalSeconds, -5, 5);
			FrameDriver.Run(60f);
			Assert.InRange((RServer.getCurrentTime().Value - start).TotalSeconds, 59, 61);
		}

		[Fact]
		public void serverDateIsRetriedWhileTheServerIsDown()
		{
			// With the server down, the first answer is false; after the restart a retry gives a
			// second answer that is true.
			mServer.Stop();
			int answers = 0;
			bool last = true;
			RServer.getDate(ok => { answers++; last = ok; });
			stepUntil(() => answers == 1);
			Assert.False(last);
			mServer.Start(ServerAddress.port);
			stepUntil(() => answers == 2, 600);
			Assert.True(last);
		}

		[Fact]
		public void configKeyValuesReachGameConfig()
		{
			GameConfig.christmasDateEnd = DateTime.MinValue;
			Assert.True(call<bool>(pDone => RServer.getDate(pDone)));
			stepUntil(() => GameConfig.christmasDateEnd != DateTime.MinValue);
			// The stand-in read its day when it was made, which may be yesterday by now.
			Assert.Contains(GameConfig.christmasDateEnd, new[] { DateTime.Today.AddDays(13), DateTime.Today.AddDays(14) });
		}

		[Fact]
		public void loginGivesEachPlayerHisOwnId()
		{
			int ann = login("player-a");
			Assert.True(RServer.connected);
			int bob = login("player-b");
			Assert.NotEqual(ann, bob);
			// Logging in again as the same player gives back the same id.
			Assert.Equal(ann, login("player-a"));
		}

		[Fact]
		public void loginIsRefusedWithoutSignIn()
		{
			// Without PLAYER_ID the login is refused.
			Environment.SetEnvironmentVariable("PLAYER_ID", null);
			Assert.False(call<bool>(pDone => RServer.login(pDone)));
		}

		[Fact]
		public void postedScoresAreRanked()
		{
			login("player-a");
			var posted = call<WBLeaderboardResult>(pDone => RServer.wbPostScore(ServerHost.EVENT_ID, new ralderix.BigNumberAlpha(1.5, 3), pDone));
			Assert.True(posted.ok);
			Assert.Equal(1, posted.value.rank);
			login("player-b");
			// The second player's higher score takes rank 1, which pushes the first player to rank
			// 2.
			Assert.Equal(1, call<WBLeaderboardResult>(pDone => RServer.wbPostScore(ServerHost.EVENT_ID, new ralderix.BigNumberAlpha(2, 4), pDone)).value.rank);

			login("player-a");
			var top = call<WBLeaderboardResult[]>(pDone => RServer.wbGetLeaderboardTop(ServerHost.EVENT_ID, pDone)).value;
			Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(top, r => r.rank));
			Assert.Equal(2, call<WBLeaderboardResult[]>(pDone => RServer.wbGetLeaderboardAround(ServerHost.EVENT_ID, pDone)).value.Length);
			var me = call<WBLeaderboardResult[]>(pDone => RServer.wbGetLeaderboardPlayer(ServerHost.EVENT_ID, pDone)).value[0];
			// The player's row carries the display name set in the constructor, the score in
			// readable and power form as posted, and reward group 2.
			Assert.Equal((2, "Ann", 1.5, 3, 2), (me.rank, me.displayName, me.score_readable, me.score_pow, me.id_reward_group));
		}

		[Fact]
		public void currentEventAndEventById()
		{
			var current = call<WBEventDefinition>(pDone => RServer.wbCheckEvent(pDone));
			Assert.Equal(ServerHost.EVENT_ID, current.id_event);
			Assert.Equal(ServerHost.EVENT_ID, call<WBEventDefinition>(pDone => RServer.wbGetEvent(ServerHost.EVENT_ID, pDone)).id_event);
			// An unknown event id gives null.
			Assert.Null(call<WBEventDefinition>(pDone => RServer.wbGetEvent(99, pDone)));
		}

		[Fact]
		public void rewardsAreClaimedOnce()
		{
			login("player-a");
			call<WBLeaderboardResult>(pDone => RServer.wbPostScore(ServerHost.EVENT_ID, new ralderix.BigNumberAlpha(1, 2), pDone));
			var pending = call<WBReward[]>(pDone => RServer.wbGetReward(ServerHost.EVENT_ID, pDone));
			Assert.True(pending.ok);
			// The pending reward of 500 can be claimed once; a second claim still succeeds but
			// returns nothing.
			Assert.Equal(500f, Assert.Single(pending.value).reward_amount);

			var claimed = call<WBReward[]>(pDone => RServer.wbClaimReward(ServerHost.EVENT_ID, pDone));
			Assert.Equal(500f, Assert.Single(claimed.value).reward_amount);
			var again = call<WBReward[]>(pDone => RServer.wbClaimReward(ServerHost.EVENT_ID, pDone));
			Assert.True(again.ok);
			Assert.Empty(again.value);

			var all = call<WBReward[]>(pDone => RServer.wbGetAllRewards(ServerHost.EVENT_ID, pDone));
			// The full reward table for the event holds 9 entries.
			Assert.Equal(9, all.value.Length);
		}

		[Fact]
		public void giftCodeIsRedeemedOnce()
		{
			int player = login("player-a");
			var first = call<(int, RewardWillShow)>(pDone => RServer.useGiftCode(ServerHost.GIFT_CODE, player, (code, reward) => pDone((code, reward))));
			// Code 0 with a reward means redeemed; a repeat and an unknown code both give 3 and no
			// reward.
			Assert.Equal(0, first.Item1);
			Assert.NotNull(first.Item2);
			var again = call<(int, RewardWillShow)>(pDone => RServer.useGiftCode(ServerHost.GIFT_CODE, player, (code, reward) => pDone((code, reward))));
			Assert.Equal((3, null), again);
			var unknown = call<(int, RewardWillShow)>(pDone => RServer.useGiftCode("NO-SUCH-CODE", player, (code, reward) => pDone((code, reward))));
			Assert.Equal((3, null), unknown);
		}

		[Fact]
		public void checkConnectionFollowsTheServer()
		{
			Assert.True(call<bool>(pDone => RServer.checkConnection(pDone)));
			// With the server stopped, the same check must fail.
			mServer.Stop();
			Assert.False(call<bool>(pDone => RServer.checkConnection(pDone)));
		}
	}
}
