/*
 * Checks the framework helpers one behaviour per test, each on a fresh engine and its own
 * PlayerPrefs file from EngineTest. The data tests save a Record through PrefDataSaver or
 * OneKeyDataSaver, with or without GameEncryption, call restart() and build a second Record that
 * must load the same values. The timing tests queue waits, updates, timers and WaitUtil
 * countdowns, move time with FrameDriver.Run or Step and count the callbacks; several set
 * Time.timeScale to 0 to show which of them run on unscaled time. The rest feed small inputs to
 * pools, sounds, events, JSON readers and RLog and check exact results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ralderix;
using SimpleJSON;
using UnityEngine;
using Utilities.Common;
using Utilities.Inspector;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The framework's data, events, timers and helpers.
	/// </summary>
	public class FrameworkTests : EngineTest
	{
		/// <summary>
		/// A group holding one of each value type, as a game data group would.
		/// </summary>
		class Record
		{
			public DataGroup group = DataGroup.create(0);
			public IntegerData gold;
			public LongData score;
			public FloatData speed;
			public StringData name;
			public IntArrayString levels;
			public LongArrayString stamps;
			public FloatArrayString rates;

			/// <summary>
			/// Every Record adds the same seven ids under key "rec" and loads last, so a Record
			/// built after a restart reads what an earlier one saved.
			/// </summary>
			public Record(DataSaver pSaver)
			{
				gold = group.addData(IntegerData.create(1, 10));
				score = group.addData(LongData.create(2));
				speed = group.addData(FloatData.create(3, 1f));
				name = group.addData(StringData.create(4, "nobody"));
				levels = group.addData(IntArrayString.create(5, 0));
				stamps = group.addData(LongArrayString.create(6, 0L));
				rates = group.addData(FloatArrayString.create(7, 0f));
				group.setKey("rec");
				group.setDataSaver(pSaver);
				group.load();
			}

			public void fill()
			{
				gold.setValue(250);
				// Above the int range, so the value coming back shows LongData keeps all 64 bits.
				score.setValue(9000000000L);
				speed.setValue(1.5f);
				name.setValue("Ann");
				// Index 2 of an empty array: check expects [0, 0, 7], the gap filled with zeros.
				levels.setValueAt(2, 7);
				stamps.addValue(123456789012L);
				rates.addValue(0.25f);
				group.save();
			}

			public void check()
			{
				Assert.Equal(250, gold.getValue());
				Assert.Equal(9000000000L, score.getValue());
				Assert.Equal(1.5f, speed.getValue());
				Assert.Equal("Ann", name.getValue());
				Assert.Equal(new[] { 0, 0, 7 }, levels.listValues());
				Assert.Equal(new[] { 123456789012L }, stamps.listValues());
				Assert.Equal(new[] { 0.25f }, rates.listValues());
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void valuesSavedByKeySurviveARestart(bool pEncrypted)
		{
			IDataEncryption wEnc = pEncrypted ? new IdleDefense.GameEncryption(new byte[8]) : null;
			new Record(PrefDataSaver.create(wEnc)).fill();

			restart();

			// The plain saver stores name (id 4) under "rec.4", the group key followed by the id.
			new Record(PrefDataSaver.create(wEnc)).check();
			// Encrypted keys leave no plain key in PlayerPrefs.
			Assert.Equal(!pEncrypted, PlayerPrefs.GetString("rec.4", null) == "Ann");
		}

		[Fact]
		public void oneKeySaverWritesTheCompactLayout()
		{
			IDataEncryption wEnc = new IdleDefense.GameEncryption(new byte[8]);
			OneKeyDataSaver wSaver = OneKeyDataSaver.create("save", PrefFileData.create());
			wSaver.setDataEncryption(wEnc);
			new Record(wSaver).fill();

			// The whole group lands in the one "save" entry as comma-separated text, 16 pieces for
			// this Record.
			Assert.Equal(16, PlayerPrefs.GetString("save", "").Split(',').Length);
			// The dump decrypts every pair of the compact layout.
			Assert.Contains(",rec.4,Ann,", wSaver.getUncryptFullDataContent(wEnc));

			restart();

			OneKeyDataSaver wReloaded = OneKeyDataSaver.create("save", PrefFileData.create());
			wReloaded.setDataEncryption(wEnc);
			new Record(wReloaded).check();
		}

		[Fact]
		public void oneKeySaverRewritesTheOldJsonLayoutCompact()
		{
			IDataEncryption wEnc = new IdleDefense.GameEncryption(new byte[8]);
			// Doubled braces are format escapes, so each pair reads {"a":key,"b":value} with both
			// parts encrypted, all inside {"data":[...]}.
			string wPair = "{{\"a\":\"{0}\",\"b\":\"{1}\"}}";
			string wOld = "{\"data\":[" + string.Format(wPair, wEnc.encryptValue("rec.4"), wEnc.encryptValue("Bob")) + ","
				+ string.Format(wPair, wEnc.encryptValue("rec.1"), wEnc.encryptValue("0,12")) + "]}";
			PlayerPrefs.SetString("save", wOld);

			OneKeyDataSaver wSaver = OneKeyDataSaver.create("save", PrefFileData.create());
			wSaver.setDataEncryption(wEnc);
			// The old JSON is read at create time: before any Record exists, the dump already
			// lists both pairs as key,value, with a trailing comma.
			Assert.Equal("rec.4,Bob,rec.1,0,12,", wSaver.getUncryptFullDataContent(wEnc));

			Record wRecord = new Record(wSaver);
			wSaver.setRootData(wRecord.group);
			Assert.Equal("Bob", wRecord.name.getValue());
			// The stored text "0,12" for id 1 reads back as 12.
			Assert.Equal(12, wRecord.gold.getValue());

			wRecord.speed.setValue(2f);
			wRecord.group.save();

			// Rebuilt from the root group: every child, in the compact layout.
			string wContent = PlayerPrefs.GetString("save", "");
			Assert.False(wContent.StartsWith("{"));
			Assert.Equal(16, wContent.Split(',').Length);
			restart();
			OneKeyDataSaver wReloaded = OneKeyDataSaver.create("save", PrefFileData.create());
			wReloaded.setDataEncryption(wEnc);
			Record wAgain = new Record(wReloaded);
			Assert.Equal("Bob", wAgain.name.getValue());
			Assert.Equal(2f, wAgain.speed.getValue());
		}

		[Fact]
		public void protectedNumbersHoldOnlyTheMaskedValue()
		{
			// 500 - 1 = 499 and 2^40 + 3 = 1099511627776 + 3; reflection then shows the stored
			// field differs from what getValue returns.
			ProtectedInteger wInt = ProtectedInteger.create().setValue(500).addValue(-1);
			ProtectedLong wLong = ProtectedLong.create().setValue(1L << 40).addValue(3);

			Assert.Equal(499, wInt.getValue());
			Assert.Equal((1L << 40) + 3, wLong.getValue());
			Assert.NotEqual(499, (int)field(wInt, "mVirtualValue"));
			Assert.NotEqual((1L << 40) + 3, (long)field(wLong, "mVirtualValue"));
		}

		[Fact]
		public void poolMovesItemsBetweenCacheAndAlive()
		{
			int wCreated = 0;
			List<string> wLog = new List<string>();
			Pool<object> wPool = Pool<object>.create(p => ++wCreated)
				.setOnObtainListener((p, o) => wLog.Add("+" + o))
				.setOnFreeListener((p, o) => wLog.Add("-" + o));

			// The factory counts its calls, so objects are the boxed ints 1, 2, 3. Trace:
			// createCache(2) makes 1 and 2 and frees them (+1 +2 -2 -1); the three obtains reuse
			// both and create 3 (+1 +2 +3); free(wA) logs -1 and its repeat returns false with no
			// log; freeAll frees 3 and 2 (-3 -2), leaving 3 cached.
			wPool.createCache(2);
			object wA = wPool.obtain();
			object wB = wPool.obtain();
			object wC = wPool.obtain();

			Assert.Equal(3, wCreated);
			Assert.True(wPool.free(wA));
			Assert.False(wPool.free(wA));
			wPool.freeAll();
			Assert.Empty(wPool.getAlives());
			Assert.Equal(3, wPool.getCacheTotal());
			Assert.Equal("+1 +2 -2 -1 +1 +2 +3 -1 -3 -2", string.Join(" ", wLog));
		}

		class Sounds : RSoundManager
		{
			public void play(AudioController pController, AudioClip pClip, bool pLoop)
			{
				playAudio(pController, pClip, pLoop);
			}
		}

		[Fact]
		public void soundManagerGatesPoolsAndMutesMusic()
		{
			GameObject wGo = new GameObject("sound");
			Sounds wSounds = wGo.AddComponent<Sounds>();
			// The sfx controller gets two sources and the music one; they are children 0 and 1,
			// then 2, of the sound object, which the source lambda reads.
			AudioController wSfx = AudioController.createSoundController(wSounds, "sfx", wGo, 2);
			AudioController wMusic = AudioController.createMusicController(wSounds, "music", wGo, 1);
			AudioClip wA = new AudioClip() { length = 5f }, wB = new AudioClip() { length = 5f }, wC = new AudioClip() { length = 5f };
			Func<int, AudioSource> source = i => wGo.transform.GetChild(i).GetComponent<AudioSource>();

			wSounds.play(wSfx, wA, false);
			// Sound starts disabled, so nothing plays until setSoundEnable(true).
			Assert.False(wSfx.getSourceByIndex(0).isPlaying());

			wSounds.setSoundEnable(true).setMusicEnable(true);
			wSounds.play(wSfx, wA, false);
			wSounds.play(wSfx, wB, false);
			wSounds.play(wSfx, wC, false);
			// Both sources are busy when wC comes, so it takes neither.
			Assert.Same(wA, source(0).clip);
			Assert.Same(wB, source(1).clip);
			FrameDriver.Run(3f);
			wSounds.play(wSfx, wA, false);
			FrameDriver.Run(3f);
			// At 3 s wA starts again on source 0; at 6 s it is 3 s into its 5 s, while wB, started
			// at 0, has ended.
			Assert.True(source(0).isPlaying);
			Assert.False(source(1).isPlaying);

			wSounds.play(wMusic, wC, true);
			wSounds.setMusicEnable(false);
			// Disabling music mutes its source but lets it keep playing.
			Assert.True(source(2).isPlaying);
			Assert.True(source(2).mute);
		}

		class Hit : GameEvent { }

		class Miss : GameEvent { }

		/// <summary>
		/// xUnit makes a new instance for each test, so the count starts at 0.
		/// </summary>
		int mHits;

		void onHit(Hit e)
		{
			mHits++;
		}

		[Fact]
		public void rgameRaisesEventsAndRunsTimersInUnscaledTime()
		{
			RGame wGame = RGame.newInstance();
			RGame.addListener<Hit>(onHit);
			RGame.raiseEvent(new Hit());
			RGame.raiseEvent(new Miss());
			RGame.removeListener<Hit>(onHit);
			RGame.raiseEvent(new Hit());
			// Only the first Hit counts: Miss has no listener and the last Hit comes after
			// removal.
			Assert.Equal(1, mHits);

			int wOnce = 0, wRepeat = 0;
			wGame.getTimerTaskManager().addTask(new TimerTask(1f, () => wOnce++));
			wGame.getTimerTaskManager().addTask(new TimerTask(1f, () => wRepeat++, true));
			Time.timeScale = 0f;
			FrameDriver.Run(3.1f);
			Assert.Equal(1, wOnce);
			// timeScale 0 stops nothing here: in 3.1 s of unscaled time the one-shot fires once
			// and the repeating task at 1, 2 and 3 s.
			Assert.Equal(3, wRepeat);
		}

		[Fact]
		public void scheduledWaitAndUpdateRunOnTheFrameDriver()
		{
			int wDone = 0, wCycles = 0, wBroken = 0;
			bool wStop = false;
			ScheduledWait wWait = new ScheduledWait() { time = 1f, onDone = () => wDone++ };
			ScheduledWait wDetail = new ScheduledWait() { time = 1f, needDetail = true };
			ScheduledUpdate wLoop = new ScheduledUpdate() { interval = 0.5f, onLateUpdate = () => wCycles++ };
			ScheduledUpdate wBreaking = new ScheduledUpdate() { interval = 0.5f, needDetail = true, breakCondition = () => wStop, onBreak = () => wBroken++ };
			wWait.Run();
			wDetail.Run();
			wLoop.Run();
			wBreaking.Run();

			// 0.5 s in, the detailed wait is about half done; by 1.1 s the plain wait has fired
			// once and stopped, and the detailed one reads 1.
			FrameDriver.Run(0.5f);
			Assert.InRange(wDetail.progress, 0.4f, 0.6f);
			Assert.Equal(0, wDone);
			FrameDriver.Run(0.6f);
			Assert.Equal(1, wDone);
			Assert.False(wWait.isWorking);
			Assert.Equal(1f, wDetail.progress);
			Assert.True(wBreaking.isWorking);
			wStop = true;
			FrameDriver.Step(2);
			Assert.Equal(1, wBroken);
			Assert.False(wBreaking.isWorking);

			wLoop.Kill();
			int wKilledAt = wCycles;
			// An interval of 0.5 s over about 1.1 s gives at least two cycles; none come after
			// Kill.
			Assert.True(wKilledAt >= 2);
			FrameDriver.Run(2f);
			Assert.Equal(wKilledAt, wCycles);
			Assert.Equal(1, wBroken);
		}

		[Fact]
		public void aBrokenWaitOrUpdateEndsAtItsBreak()
		{
			int wDone = 0, wBroken = 0, wCycles = 0;
			bool wStop = false;
			new ScheduledWait() { time = 1f, breakCondition = () => true, onBreak = () => wBroken++, onDone = () => wDone++ }.Run();
			new ScheduledWait() { time = 1f, breakCondition = () => wStop, onBreak = () => wBroken++, onDone = () => wDone++ }.Run();
			new ScheduledWait() { time = 1f, needDetail = true, breakCondition = () => wStop, onBreak = () => wBroken++, onDone = () => wDone++ }.Run();
			new ScheduledUpdate() { interval = 1f, breakCondition = () => wStop, onBreak = () => wBroken++, onLateUpdate = () => wCycles++ }.Run();
			new ScheduledUpdate() { interval = 1f, needDetail = true, breakCondition = () => true, onBreak = () => wBroken++, onLateUpdate = () => wCycles++ }.Run();
			// Nothing reaches its 1 s by 0.5 s, when every break condition is already true, so all
			// five break and no onDone or onLateUpdate runs.
			FrameDriver.Run(0.5f);
			wStop = true;
			FrameDriver.Run(3f);

			Assert.Equal((0, 5, 0), (wDone, wBroken, wCycles));
		}

		[Fact]
		public void observedValueNotifiesOnlyARealChange()
		{
			int wChanges = 0;
			ObservedValue<int> wValue = new ObservedValue<int>(1);
			wValue.onValueChange = () => wChanges += wValue.Value;
			// Setting the same 1 raises nothing; 5 raises once, and the callback already sees the
			// new value, giving 5.
			wValue.Value = 1;
			wValue.Value = 5;
			Assert.Equal(5, wChanges);
		}

		[Fact]
		public void raiseSkipsNullAndRunsEverySubscriber()
		{
			int wSum = 0;
			Action wNone = null;
			// Raise is an extension method, so it can be called on a null delegate without a
			// throw.
			wNone.Raise();
			Action<int> wBoth = i => wSum += i;
			wBoth += i => wSum += 2 * i;
			wBoth.Raise(10);
			Assert.Equal(30, wSum);
		}

		[Fact]
		public void jsonReadersFallBackToTheirDefaults()
		{
			JSONNode wNode = JSON.Parse("{\"n\":\"abc\",\"m\":3,\"s\":\"x\"}");
			// "abc" is not an integer, so the default 7 comes back; GetBoolean on a null node
			// still gives its default true.
			Assert.Equal(7, wNode.GetInt("n", 7));
			Assert.Equal(3, wNode.GetInt("m", 7));
			Assert.Equal(2f, wNode.GetFloat("missing", 2f));
			Assert.Equal("x", wNode.GetString("s"));
			Assert.True(((JSONNode)null).GetBoolean("b", true));
		}

		[Fact]
		public void rlogLogsTheRawFormatWhenArgumentsDoNotFit()
		{
			TextWriter wOld = Console.Out;
			StringWriter wOut = new StringWriter();
			Console.SetOut(wOut);
			try
			{
				// One argument for two placeholders: the raw format is logged rather than an
				// exception thrown.
				RLog.d("{0} of {1}", 1);
				RLog.d("{0} of {1}", 1, 2);
			}
			finally
			{
				Console.SetOut(wOld);
			}
			Assert.Equal(new[] { "{0} of {1}", "1 of 2" }, wOut.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void serializableDictionaryRoundTrips()
		{
			StringStringDictionary wDict = new StringStringDictionary();
			wDict["hp"] = "10";
			wDict["name"] = "Ann";

			// Goes through the JsonUtility stub, which writes only fields; entry order is ignored
			// in the comparison.
			StringStringDictionary wBack = JsonUtility.FromJson<StringStringDictionary>(JsonUtility.ToJson(wDict));

			Assert.Equal(wDict.OrderBy(p => p.Key), wBack.OrderBy(p => p.Key));
		}

		[Fact]
		public void dataGroupRefusesADuplicateId()
		{
			DataGroup wGroup = DataGroup.create(0);
			wGroup.addData(IntegerData.create(1));

			// xUnit's Throws wants exactly Exception, not a subclass; the refused data leaves the
			// size at 1.
			Assert.Throws<Exception>(() => wGroup.addData(StringData.create(1)));
			Assert.Equal(1, wGroup.size());
		}

		[Fact]
		public void cancelledTimerNeverFiresAndListenerMayLeaveDuringARaise()
		{
			TimerTaskManager wTimers = new TimerTaskManager(null);
			int wFired = 0;
			TimerTask wTask = new TimerTask(1f, () => wFired++);
			wTimers.addTask(wTask);
			wTask.cancel();
			wTimers.update(2f);
			Assert.Equal(0, wFired);

			EventDispatcher wEvents = new EventDispatcher();
			EventDispatcher.EventDelegate<Hit> wSelf = null;
			wSelf = e => { wFired++; wEvents.removeListener(wSelf); };
			wEvents.addListener(wSelf);
			wEvents.addListener<Hit>(e => wFired += 10);
			wEvents.raise(new Hit());
			wEvents.raise(new Hit());
			// First raise: the self-removing listener adds 1 and the other still adds 10; second
			// raise: only the 10, so 21.
			Assert.Equal(21, wFired);
		}

		[Fact]
		public void waitUtilReplacesAPendingIdAndHonoursTimeScale()
		{
			List<string> wFired = new List<string>();
			// Same id 7: the second Start replaces the first, so "old" never fires.
			WaitUtil.Start(new WaitUtil.CountdownEvent() { id = 7, waitTime = 1f, doSomething = s => wFired.Add("old") });
			WaitUtil.Start(new WaitUtil.CountdownEvent() { id = 7, waitTime = 2f, unscaledTime = true, doSomething = s =>
			{
				wFired.Add("new");
				// Re-arming from the callback works, since the fired entry is already gone.
				WaitUtil.Start(new WaitUtil.CountdownEvent() { id = 7, waitTime = 1f, unscaledTime = true, doSomething = t => wFired.Add("again") });
			} });
			WaitUtil.Start(5f, s => wFired.Add("scaled"));
			bool wReady = false;
			WaitUtil.Start(() => wFired.Add("ready"), () => wReady);

			// With timeScale 0 only unscaled and condition waits move: "new" at 2 s re-arms id 7
			// for 1 s, "ready" fires once wReady is set, "again" near 3 s; "scaled" never fires.
			Time.timeScale = 0f;
			FrameDriver.Run(2.1f);
			wReady = true;
			FrameDriver.Run(1f);

			Assert.Equal(new[] { "new", "ready", "again" }, wFired);
		}

		class Owner : MonoBehaviour
		{
			public int calls;

			public void arm()
			{
				WaitUtil.Start(new WaitUtil.CountdownEvent() { id = 1, waitTime = 1f, doSomething = s => calls++ });
			}
		}

		[Fact]
		public void waitUtilDropsTheCallbackOfADestroyedComponent()
		{
			Owner wOwner = new GameObject("owner").AddComponent<Owner>();
			wOwner.arm();
			// Destroyed before the 1 s wait ends, so the callback must never run.
			UnityEngine.Object.Destroy(wOwner.gameObject);

			FrameDriver.Run(2f);

			Assert.Equal(0, wOwner.calls);
		}
	}
}
