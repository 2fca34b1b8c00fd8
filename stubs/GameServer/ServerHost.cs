// Stand-in for the game's web server (the frontend RServer calls): every endpoint, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Fields = System.Collections.Generic.Dictionary<string, string>;

namespace GameServer
{
	/// <summary>
	/// Answers POSTs to <c>.../&lt;controller&gt;/&lt;action&gt;/&lt;encryptIn&gt;/&lt;encryptOut&gt;</c>
	/// (any base path before them) and to <c>.../index</c>. With encryptIn the form's keys and values
	/// are decrypted; with encryptOut the answer is encrypted. A bad request gets
	/// {"result":"error","message":...}; an unknown endpoint gets 404. State survives Stop/Start.
	/// </summary>
	public class ServerHost
	{
		public const int EVENT_ID = 1;
		public const string GIFT_CODE = "WELCOME100";
		static readonly float[] TIER_GEMS = { 500, 300, 200, 100, 50, 30, 20, 10, 5 };

		class Player
		{
			public int id;
			public string name;
			public double readable;
			public int pow;
			public long posted = -1;
			public bool claimed;
			public HashSet<string> codes = new HashSet<string>();
		}

		readonly Cipher mCipher = new Cipher(new byte[8]);
		readonly Dictionary<string, Func<Fields, object>> mEndpoints;
		readonly Dictionary<string, Player> mByServiceId = new Dictionary<string, Player>();
		readonly List<Player> mPlayers = new List<Player>();
		readonly DateTime mChristmasStart = DateTime.Today;
		long mPostCount;
		HttpListener mListener;

		public string url { get; private set; }

		public ServerHost()
		{
			mEndpoints = new Dictionary<string, Func<Fields, object>>
			{
				["index/getdate"] = f => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				["index/getConfigKeyValues"] = f => new[] { keyValue("enable_fabric_event", "1"),
					keyValue("christmas_date_start", mChristmasStart.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)),
					keyValue("christmas_date_end", mChristmasStart.AddDays(14).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)) },
				["player/autologin"] = login,
				["player/useGiftCode"] = useGiftCode,
				["event_world_boss/getCurrentEvent"] = f => new[] { eventInfo() },
				["event_world_boss/getEvent"] = f => { checkEvent(f); return new[] { eventInfo() }; },
				["event_world_boss/postScore"] = postScore,
				["event_world_boss/getLeaderboardTop"] = f => leaderboard(f, (ranked, p, total) => ranked.Take(total)),
				["event_world_boss/getLeaderboardAround"] = f => leaderboard(f, (ranked, p, total) =>
					p.posted < 0 ? ranked.Take(0) : ranked.Skip(Math.Max(0, ranked.IndexOf(p) - total / 2)).Take(total)),
				["event_world_boss/getLeaderboardPlayer"] = f => leaderboard(f, (ranked, p, total) => new[] { p }),
				["event_world_boss/getReward"] = f => reward(f, false),
				["event_world_boss/claimReward"] = f => reward(f, true),
				["event_world_boss/getAllRewards"] = f =>
				{
					checkEvent(f);
					return Enumerable.Range(1, 9).Select(t => new { id_reward_group = t, reward_type = 1, reward_amount = TIER_GEMS[t - 1], reward_id = 0 });
				},
			};
		}

		public void Start(int pPort)
		{
			url = "http://127.0.0.1:" + pPort + "/";
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			mListener = listener;
			Task.Run(() => serve(listener));
		}

		public void Stop()
		{
			mListener?.Close();
			mListener = null;
		}

		void serve(HttpListener pListener)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = pListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					answer(context);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("GameServer: " + ex.Message);
				}
			}
		}

		void answer(HttpListenerContext pContext)
		{
			var segments = pContext.Request.Url.AbsolutePath.Trim('/').Split('/');
			int n = segments.Length;
			string text = null;
			if (segments[n - 1] == "index")
			{
				text = "OK";
			}
			else if (n >= 4 && isFlag(segments[n - 2]) && isFlag(segments[n - 1])
				&& mEndpoints.TryGetValue(segments[n - 4] + "/" + segments[n - 3], out var endpoint))
			{
				object result;
				try
				{
					result = endpoint(readForm(pContext.Request, segments[n - 2] == "1"));
				}
				catch (BadRequest ex)
				{
					result = new { result = "error", message = ex.Message };
				}
				text = result as string ?? JsonSerializer.Serialize(result);
				if (segments[n - 1] == "1")
				{
					text = mCipher.encrypt(text);
				}
			}
			var response = pContext.Response;
			response.StatusCode = text == null ? 404 : 200;
			var bytes = Encoding.UTF8.GetBytes(text ?? "Not Found");
			response.ContentType = "text/html; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		static bool isFlag(string pSegment)
		{
			return pSegment == "0" || pSegment == "1";
		}

		/// <summary>
		/// Reads a url-encoded form. Encrypted fields that do not decrypt (RServer's "key"="value"
		/// placeholder for an empty form) are left out.
		/// </summary>
		Fields readForm(HttpListenerRequest pRequest, bool pEncrypted)
		{
			string body;
			using (var reader = new StreamReader(pRequest.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			var form = System.Web.HttpUtility.ParseQueryString(body);
			var fields = new Fields();
			foreach (string key in form.AllKeys)
			{
				if (key == null)
				{
					continue;
				}
				try
				{
					fields[pEncrypted ? mCipher.decrypt(key) : key] = pEncrypted ? mCipher.decrypt(form[key]) : form[key];
				}
				catch (FormatException)
				{
				}
			}
			return fields;
		}

		object login(Fields pFields)
		{
			var serviceId = text(pFields, "playServiceId");
			if (!mByServiceId.TryGetValue(serviceId, out var player))
			{
				player = new Player { id = mPlayers.Count + 1 };
				mPlayers.Add(player);
				mByServiceId[serviceId] = player;
			}
			pFields.TryGetValue("displayName", out player.name);
			return new[] { new { id_player = player.id } };
		}

		object useGiftCode(Fields pFields)
		{
			var player = findPlayer(pFields);
			var code = text(pFields, "giftCode");
			if (code != GIFT_CODE)
			{
				throw new BadRequest("Invalid gift code");
			}
			if (!player.codes.Add(code))
			{
				throw new BadRequest("Gift code already used");
			}
			return new[] { new { result = "success", reward_type = 1, reward_amount = 100f, reward_id = 0 } };
		}

		static object eventInfo()
		{
			return new { id_event = EVENT_ID };
		}

		object postScore(Fields pFields)
		{
			checkEvent(pFields);
			var player = findPlayer(pFields);
			if (!double.TryParse(text(pFields, "scoreReadable"), NumberStyles.Float, CultureInfo.InvariantCulture, out var readable)
				|| !int.TryParse(text(pFields, "scorePow"), out var pow))
			{
				throw new BadRequest("Bad score");
			}
			if (player.posted < 0 || pow > player.pow || (pow == player.pow && readable > player.readable))
			{
				player.readable = readable;
				player.pow = pow;
				player.posted = mPostCount++;
			}
			return new[] { entry(ranking(), player) };
		}

		object leaderboard(Fields pFields, Func<List<Player>, Player, int, IEnumerable<Player>> pSelect)
		{
			checkEvent(pFields);
			var player = findPlayer(pFields);
			int.TryParse(text(pFields, "total"), out var total);
			var ranked = ranking();
			return pSelect(ranked, player, total).Select(p => entry(ranked, p));
		}

		object reward(Fields pFields, bool pClaim)
		{
			checkEvent(pFields);
			var player = findPlayer(pFields);
			var ranked = ranking();
			if (player.claimed || player.posted < 0)
			{
				return new object[0];
			}
			player.claimed |= pClaim;
			int tier = tierOf(ranked.IndexOf(player) + 1, ranked.Count);
			return new[] { new { reward_type = 1, reward_amount = TIER_GEMS[tier - 1], reward_id = 0 } };
		}

		/// <summary>
		/// Players with a score, best first: higher power, then higher mantissa, then earlier post.
		/// </summary>
		List<Player> ranking()
		{
			return mPlayers.Where(p => p.posted >= 0).OrderByDescending(p => p.pow).ThenByDescending(p => p.readable).ThenBy(p => p.posted).ToList();
		}

		static object entry(List<Player> pRanked, Player pPlayer)
		{
			int rank = pRanked.IndexOf(pPlayer) + 1;
			return new { rank, displayName = pPlayer.name, score_readable = pPlayer.readable, score_pow = pPlayer.pow,
				id_reward_group = rank > 0 ? tierOf(rank, pRanked.Count) : 0 };
		}

		/// <summary>Reward tiers 1-9: top 1, 2, 3, 4-10, 11-100, 10%, 25%, 50%, the rest.</summary>
		static int tierOf(int pRank, int pCount)
		{
			if (pRank <= 3) return pRank;
			if (pRank <= 10) return 4;
			if (pRank <= 100) return 5;
			if (pRank * 10 <= pCount) return 6;
			if (pRank * 4 <= pCount) return 7;
			if (pRank * 2 <= pCount) return 8;
			return 9;
		}

		static object keyValue(string pKey, string pValue)
		{
			return new { key = pKey, value = pValue };
		}

		static string text(Fields pFields, string pKey)
		{
			if (pFields.TryGetValue(pKey, out var value) && !string.IsNullOrEmpty(value))
			{
				return value;
			}
			throw new BadRequest("Missing " + pKey);
		}

		Player findPlayer(Fields pFields)
		{
			if (int.TryParse(text(pFields, "playerId"), out var id) && id > 0 && id <= mPlayers.Count)
			{
				return mPlayers[id - 1];
			}
			throw new BadRequest("Unknown player");
		}

		static void checkEvent(Fields pFields)
		{
			if (text(pFields, "eventId") != EVENT_ID.ToString())
			{
				throw new BadRequest("Unknown event");
			}
		}

		class BadRequest : Exception
		{
			public BadRequest(string pMessage) : base(pMessage)
			{
			}
		}
	}
}
