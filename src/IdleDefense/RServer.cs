/*
 * Sends form-encoded HTTP POST requests to the game backend and turns each reply into a
 * RequestResponse for the caller. The public entry points build KeyValue lists for login, date
 * sync, world-boss events, leaderboards, rewards and gift codes. Most of them call login first
 * while the static connected flag is false. submitRequest builds the URL with two flags that tell
 * the server whether the form fields and the reply are encrypted, encrypts the fields with the
 * shared GameEncryption instance when asked, and passes the form to sendRequest, which waits for
 * the UnityWebRequest to finish and then parses it in handleResponse. Server time is fetched by
 * getDate and then advanced locally from Unity's unscaled clock, and all state is static and
 * shared by every caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using Utilities.Common;
using SimpleJSON;
using Fabric.Answers;
using IdleDefense.Server;

namespace IdleDefense{

    public class RServer {

        /// <summary>
        /// Base address that every request path is appended to. The SERVER_URL environment
        /// variable, when set, replaces the built-in default.
        /// </summary>
        public static readonly string URL_MAIN                      = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://203.0.113.10/semi_heroes_frontend";

        /// <summary>
        /// Controller/action sub-paths only. submitRequest adds URL_MAIN in front and the two
        /// encryption-flag segments after them.
        /// </summary>
        public const string URL_CHECK_GIFT_CODE                     = "player/checkGiftCode";
        public const string URL_CLAIM_GIFT_CODE                     = "player/claimGiftCode";
        public const string URL_USE_GIFT_CODE                       = "player/useGiftCode";
        
        /// <summary>
        /// Endpoint used by login. Its reply supplies the id_player value that every world-boss and
        /// reward call sends as playerId.
        /// </summary>
        public const string URL_LOGIN                               = "player/autologin";

        /// <summary>
        /// URL_GAME_CONFIG_NEW is the one fetched by checkGameConfig2, which getDate chains after
        /// each successful date request.
        /// </summary>
        public const string URL_GAME_CONFIG                         = "index/getConfig";
        public const string URL_GAME_CONFIG_NEW                     = "index/getConfigKeyValues";

        /// <summary>
        /// Queried by getDate. The reply body must be text that DateTime.TryParse accepts, or the
        /// time sync reports false.
        /// </summary>
        public const string URL_GET_DATE                            = "index/getdate";
        public const string URL_GET_UTC_DATE                        = "index/getgmdate";

        /// <summary>
        /// Each of these is passed to _wbGetLeaderboard, which sends the same eventId, playerId and
        /// a fixed total of 20. Only the path selects top, around-player or player-only results.
        /// </summary>
        public const string URL_WB_LEADERBOARD_GET_TOP              = "event_world_boss/getLeaderboardTop";
        public const string URL_WB_LEADERBOARD_GET_ARROUND          = "event_world_boss/getLeaderboardAround";
        public const string URL_WB_LEADERBOARD_GET_PLAYER           = "event_world_boss/getLeaderboardPlayer";
        public const string URL_WB_POST_SCORE                       = "event_world_boss/postScore";

        /// <summary>
        /// Event and reward paths. Only the reward and claim calls go through login first; the
        /// event lookups and getAllRewards send no player id.
        /// </summary>
        public const string URL_WB_GET_CURRENT_EVENT                = "event_world_boss/getCurrentEvent";
        public const string URL_WB_GET_EVENT                        = "event_world_boss/getEvent";
        public const string URL_WB_GET_REWARD                       = "event_world_boss/getReward";
        public const string URL_WB_CLAIM_REWARD                     = "event_world_boss/claimReward";
        public const string URL_WB_GET_ALL_REWARDS                  = "event_world_boss/getAllRewards";

        /// <summary>
        /// One encryptor shared by every request. It encrypts outgoing field names and values when
        /// pEncryptIn is set, and decrypts the reply body when pEncryptOut is set.
        /// </summary>
        private static GameEncryption encryption = new GameEncryption(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });

        /// <summary>
        /// Set to true only after a successful login and never cleared in this class, so once it is
        /// true the wrapper methods skip login and use the stored FreeData.playerId.
        /// </summary>
        public static bool connected;

        /// <summary>
        /// Unity's unscaled time captured at the same moment as mStartSeverTime. getCurrentTime
        /// adds the seconds elapsed since this mark to the server time.
        /// </summary>
        private static float mStartUnscaledTime;

        /// <summary>
        /// Null until getDate parses a server reply. getCurrentTime uses it to tell whether a sync
        /// has happened yet.
        /// </summary>
        private static DateTime? mStartSeverTime = null;

        /// <summary>
        /// Raised by getDate with the parsed server time, before the caller's own callback.
        /// </summary>
        public static Action<DateTime> onReceivedServerTime;
        /// <summary>
        /// Raised after a successful login, after the caller's pOnFinished(true).
        /// </summary>
        public static Action onPlayerLogged;

        /// <summary>
        /// Calls URL_MAIN/index through submitRequest2, so the URL has no encryption-flag segments
        /// and neither direction is encrypted. The callback gets true whenever handleResponse
        /// reports no error, and a non-200 status counts as an error.
        /// </summary>
        public static void checkConnection(Action<bool> pOnFinished) {
            var url = string.Format("{0}/{1}",URL_MAIN, "index");
            submitRequest2(url, null, (e) => {
                pOnFinished.Raise(!e.error);
            }, false, false);
        }

        /// <summary>
        /// Guards getDate against overlapping requests. While one is pending, further calls return
        /// at once and their callbacks are never raised, so getCurrentTime can poll without
        /// stacking requests.
        /// </summary>
        private static bool mCheckingDate;

        /// <summary>
        /// Syncs the server clock, retries on transport failure, and starts the game-config fetch
        /// after every successful send.
        /// </summary>
        public static void getDate(Action<bool> pOnFinished) {
            if(mCheckingDate) return;
            mCheckingDate = true;
            submitRequest(URL_GET_DATE, null, (e) => {
                mCheckingDate = false;
                // sendSuccess only means the transport worked. A body that does not parse as a
                // date still reports false, and the config fetch still runs.
                if(e.sendSuccess) {
                    DateTime time;
                    bool success = false;
                    if(DateTime.TryParse(e.text, out time)) {
                        mStartSeverTime = time;
                        // Captured right after the parse so the elapsed-time offset in
                        // getCurrentTime starts from the moment the reply was handled.
                        mStartUnscaledTime = UnityEngine.Time.unscaledTime;
                        success = true;
                        onReceivedServerTime.Raise(mStartSeverTime.Value);
                    }
                    pOnFinished.Raise(success);
                    // Runs after every successful send, whether or not the date parsed, with no
                    // callback of its own.
                    checkGameConfig2(null);
                } else {
                    pOnFinished.Raise(false);
                    // Transport failure raises false and then retries after 10 seconds with the
                    // same callback. The loop has no limit, so pOnFinished may get false several
                    // times before a later true.
                    WaitUtil.Start(10f, (elapsedOffset) =>{
                        getDate(pOnFinished);
                    });
                }
            }, false, false);
        }

        /// <summary>
        /// Needs a Google Play user id; without one it fails at once and sends nothing. The id,
        /// platform name, email and display name go out with encryption in both directions.
        /// pTryAgain only covers transport failures.
        /// </summary>
        public static void login(Action<bool> pOnFinished, bool pTryAgain = true) {
            if(GPlayManager.hasUserId) {
                var keyValue = new List<KeyValue>();
                keyValue.Add(new KeyValue("playServiceId", GPlayManager.userId));
                keyValue.Add(new KeyValue("platform", UnityEngine.Application.platform.ToString()));
                keyValue.Add(new KeyValue("email", GPlayManager.email));
                keyValue.Add(new KeyValue("displayName", GPlayManager.userName));
                submitRequest(URL_LOGIN, keyValue, (e) =>{
                    if (e.sendSuccess)
                    {
                        try
                        {
                            if (!e.error)
                            {
                                // A server-side error was already turned into e.error by
                                // handleResponse, so at this point only a null parse counts as
                                // failure.
                                var json = JSON.Parse(e.text);
                                if (json != null)
                                {
                                    connected = true;
                                    // Reads id_player from the first element of the reply and
                                    // falls back to 0 when the key is absent. Every later
                                    // world-boss call sends this value.
                                    FreeData.playerId = json[0].GetInt("id_player", 0);
                                    pOnFinished.Raise(true);
                                    onPlayerLogged.Raise();
                                }
                                else
                                {
                                    pOnFinished.Raise(false);
                                }
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("RServer:Login " + e.message);
                                pOnFinished.Raise(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            UnityEngine.Debug.LogError("RServer:Login " + ex.ToString() + "\n" + e.text);
                            pOnFinished.Raise(false);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("RServer:Login Could not connect to server!");
                        pOnFinished.Raise(false);
                        // Only an unreachable server is retried, every 20 seconds. The recursive
                        // call uses the default pTryAgain of true, so retrying continues until a
                        // send succeeds. Server errors and parse failures are not retried.
                        if(pTryAgain) {
                            WaitUtil.Start(20f, (elapsedOffset) =>{
                                login(pOnFinished);
                            });
                        }
                    }
                });
            }else{
                pOnFinished.Raise(false);
            }
        }

        [Obsolete("Old version, used in builds before 40")]
        private static void checkGameConfig(Action<bool> pOnFinished) {
            submitRequest(URL_GAME_CONFIG, null, (e) =>{
                if (e.sendSuccess)
                {
                    try
                    {
                        if (!e.error)
                        {
                            var json = JSON.Parse(e.text);
                            if (json != null)
                            {
                                GameConfig.emailTo = json[0].GetString("email_to", string.Empty);
                                GameConfig.emailCCTo = json[0].GetString("cc_to", string.Empty);
                                GameConfig.enableFabricEvent = json[0].GetBoolean("enable_fabric_event", true);
                            }
                            pOnFinished.Raise(true);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError(e.message);
                            pOnFinished.Raise(false);
                        }
                    }
                    catch (Exception)
                    {
                        pOnFinished.Raise(false);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("Could not connect to server!");
                }
            });
        }

        /// <summary>
        /// Passes the raw reply text to GameConfig.setKeyValues. A transport failure only logs and
        /// never raises pOnFinished, so a caller waiting on it gets no answer in that case.
        /// </summary>
        private static void checkGameConfig2(Action<bool> pOnFinished) {
            submitRequest(URL_GAME_CONFIG_NEW, null, (e) =>{
                if (e.sendSuccess)
                {
                    try
                    {
                        if (!e.error)
                        {
                            GameConfig.setKeyValues(e.text);
                            pOnFinished.Raise(true);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError(e.message);
                            pOnFinished.Raise(false);
                        }
                    }
                    catch (Exception)
                    {
                        pOnFinished.Raise(false);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("Could not connect to server!");
                }
            });
        }

        /// <summary>
        /// Shared pattern for the player-specific world-boss calls. If not connected it runs one
        /// login without retries and, on success, reads FreeData.playerId, which that login has
        /// just set. A failed login reports false with a null result.
        /// </summary>
        public static void wbPostScore(int pEventId, ralderix.BigNumberAlpha pScore, Action<bool, WBLeaderboardResult> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbPostScore(pEventId, FreeData.playerId, pScore, pOnFinished);
                    }
                }, false);
            }else{
                _wbPostScore(pEventId, FreeData.playerId, pScore, pOnFinished);
            }
        }

        /// <summary>
        /// The BigNumberAlpha score is sent as two fields, readableValue and pow. Fields are
        /// encrypted and the reply is read as plain text.
        /// </summary>
        private static void _wbPostScore(int pEventId, int pPlayerId, ralderix.BigNumberAlpha pScore, Action<bool, WBLeaderboardResult> pOnFinished) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            keyValue.Add(new KeyValue("playerId", pPlayerId.ToString()));
            keyValue.Add(new KeyValue("scoreReadable", pScore.readableValue.ToString()));
            keyValue.Add(new KeyValue("scorePow", pScore.pow.ToString()));
            submitRequest(URL_WB_POST_SCORE, keyValue, (e) => {
                if(!e.error) {
                    // The server replies with an array, and the first entry is taken as this
                    // player's leaderboard row.
                    var results = JsonHelper.getJsonArray<WBLeaderboardResult>(e.text);
                    // A null or empty array is reported as failure even though the request itself
                    // succeeded.
                    if(results != null && results.Length > 0) {
                        pOnFinished.Raise(true, results[0]);
                    }else{
                        pOnFinished.Raise(false, null);
                    }
                }else{
                    pOnFinished.Raise(false, null);
                }
            }, true, false);
        }

        /// <summary>
        /// Leaderboard top entries for the event, with the same login-first pattern as wbPostScore.
        /// </summary>
        public static void wbGetLeaderboardTop(int pEventId, Action<bool, WBLeaderboardResult[]> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_TOP, pEventId, FreeData.playerId, pOnFinished);
                    }
                }, false);
            }else{
                _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_TOP, pEventId, FreeData.playerId, pOnFinished);
            }
        }

        /// <summary>
        /// Fields are encrypted and the reply is read as plain text. The parsed array is passed on
        /// with success true without any null or length check, so callers must handle an empty or
        /// null array.
        /// </summary>
        private static void _wbGetLeaderboard(string pUrl, int pEventId, int pPlayerId, Action<bool, WBLeaderboardResult[]> pOnFinished) {
            var keyValue = new List<KeyValue>();
            // Fixed page size sent to the server for all three leaderboard paths.
            keyValue.Add(new KeyValue("total", "20"));
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            keyValue.Add(new KeyValue("playerId", pPlayerId.ToString()));
            submitRequest(pUrl, keyValue, (e) => {
               if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBLeaderboardResult>(e.text);
                    pOnFinished.Raise(true, results);
               }else{
                    pOnFinished.Raise(false, null);
               }
            }, true, false);
        }

        /// <summary>
        /// Same as wbGetLeaderboardTop but uses the around-player endpoint.
        /// </summary>
        public static void wbGetLeaderboardAround(int pEventId, Action<bool, WBLeaderboardResult[]> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_ARROUND, pEventId, FreeData.playerId, pOnFinished);
                    }
                }, false);
            }else{
                _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_ARROUND, pEventId, FreeData.playerId, pOnFinished);
            }
        }

        /// <summary>
        /// Same as wbGetLeaderboardTop but uses the player-only endpoint.
        /// </summary>
        public static void wbGetLeaderboardPlayer(int pEventId, Action<bool, WBLeaderboardResult[]> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_PLAYER, pEventId, FreeData.playerId, pOnFinished);
                    }
                }, false);
            }else{
                _wbGetLeaderboard(URL_WB_LEADERBOARD_GET_PLAYER, pEventId, FreeData.playerId, pOnFinished);
            }
        }

        /// <summary>
        /// Needs no login or player id and uses the default encryption in both directions. The
        /// callback gets the first event in the reply, or null when there is an error or an empty
        /// array.
        /// </summary>
        public static void wbCheckEvent(Action<WBEventDefinition> pOnFinished) {
            var url = URL_WB_GET_CURRENT_EVENT;
            submitRequest(url, null, (e) => {
                if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBEventDefinition>(e.text);
                    if(results != null && results.Length > 0){
                        pOnFinished.Raise(results[0]);
                    }else{
                        pOnFinished.Raise(null);
                    }
                }else{
                    pOnFinished.Raise(null);
                }
            });
        }

        /// <summary>
        /// Reward lookup for the logged-in player, with the login-first pattern.
        /// </summary>
        public static void wbGetReward(int pEventId, Action<bool, WBReward[]> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbGetReward(pEventId, FreeData.playerId, pOnFinished);
                    }
                }, false);
            }else{
                _wbGetReward(pEventId, FreeData.playerId, pOnFinished);
            }
        }

        /// <summary>
        /// Encrypted fields, plain reply. The parsed array is passed through unchecked with success
        /// true.
        /// </summary>
        private static void _wbGetReward(int pEventId, int pPlayerId, Action<bool, WBReward[]> pOnFinished) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            keyValue.Add(new KeyValue("playerId", pPlayerId.ToString()));
            submitRequest(URL_WB_GET_REWARD, keyValue, (e) => {
               if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBReward>(e.text);
                    pOnFinished.Raise(true, results);
               }else{
                    pOnFinished.Raise(false, null);
               }
            }, true, false);
        }

        /// <summary>
        /// Reward claim for the logged-in player, with the login-first pattern.
        /// </summary>
        public static void wbClaimReward(int pEventId, Action<bool, WBReward[]> pOnFinished) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnFinished.Raise(false, null);
                    }
                    if(logged) {
                        _wbClaimReward(pEventId, FreeData.playerId, pOnFinished);
                    }
                }, false);
            }else{
                _wbClaimReward(pEventId, FreeData.playerId, pOnFinished);
            }
        }

        /// <summary>
        /// Same request shape as _wbGetReward, sent to the claim endpoint. The reply is handled the
        /// same way.
        /// </summary>
        private static void _wbClaimReward(int pEventId, int pPlayerId, Action<bool, WBReward[]> pOnFinished) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            keyValue.Add(new KeyValue("playerId", pPlayerId.ToString()));
            submitRequest(URL_WB_CLAIM_REWARD, keyValue, (e) => {
               if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBReward>(e.text);
                    pOnFinished.Raise(true, results);
               }else{
                    pOnFinished.Raise(false, null);
               }
            }, true, false);
        }

        /// <summary>
        /// Looks up one event by id without logging in. It returns the first definition, or null
        /// when there is an error or an empty array.
        /// </summary>
        public static void wbGetEvent(int pEventId, Action<WBEventDefinition> pOnFinished) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            submitRequest(URL_WB_GET_EVENT, keyValue, (e) => {
                if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBEventDefinition>(e.text);
                    if(results != null && results.Length > 0){
                        pOnFinished.Raise(results[0]);
                    }else{
                        pOnFinished(null);
                    }
                }else{
                    pOnFinished.Raise(null);
                }
            });
        }

        /// <summary>
        /// Sends only the event id, with no login and no encryption in either direction. The full
        /// reward list is passed through unchecked.
        /// </summary>
        public static void wbGetAllRewards(int pEventId, Action<bool, WBReward[]> pOnFinished) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("eventId", pEventId.ToString()));
            submitRequest(URL_WB_GET_ALL_REWARDS, keyValue, (e) => {
                if(!e.error) {
                    var results = JsonHelper.getJsonArray<WBReward>(e.text);
                    pOnFinished.Raise(true, results);
                }else{
                    pOnFinished.Raise(false, null);
                }
            }, false, false);
        }

        /// <summary>
        /// Reports an integer status with the reward. 0 means success, 1 means login failed, and
        /// any other value comes from _UseGiftCode. Unlike the world-boss wrappers, it sends the
        /// pPlayerId passed in rather than FreeData.playerId.
        /// </summary>
        public static void useGiftCode(string pCode, int pPlayerId, Action<int, RewardWillShow> pOnGetReward) {
            if(!connected)
            {
                login((logged) => {
                    if(!logged) {
                        pOnGetReward.Raise(1, null);
                    }
                    if(logged) {
                        _UseGiftCode(pCode, pPlayerId, pOnGetReward);
                    }
                }, false);
            }else{
                _UseGiftCode(pCode, pPlayerId, pOnGetReward);
            }
        }

        /// <summary>
        /// Maps failures to handleResponse's breakPoint, or to 3 when that is 0. Example: transport
        /// failure gives breakPoint 1, so status 1. A body containing "Fatal error" gives 4. A
        /// reply with result "error", or a non-200 status, ends with breakPoint 0, so status 3.
        /// </summary>
        private static void _UseGiftCode(string pCode, int pPlayerId, Action<int, RewardWillShow> pOnGetReward) {
            var keyValue = new List<KeyValue>();
            keyValue.Add(new KeyValue("giftCode", pCode));
            keyValue.Add(new KeyValue("playerId", pPlayerId.ToString()));
            submitRequest(URL_USE_GIFT_CODE, keyValue, (e) => {
                try{
                    if(e.sendSuccess && !e.error ) {
                        var json = JSON.Parse(e.text);
                        if(json != null)
                        {
                            // Reward fields are read from the first element, and each falls back
                            // to 0 when missing.
                            int type = json[0].GetInt("reward_type", 0);
                            int id = json[0].GetInt("reward_id", 0);
                            float amount = json[0].GetFloat("reward_amount", 0f);
                            string result = json[0].GetString("result", string.Empty);
                            var reward = new RewardWillShow(type, amount, id, 0f, 0);
                            pOnGetReward.Raise(0, reward);
                        }else{
                            pOnGetReward.Raise(3, null);
                        }
                    }else{
                        pOnGetReward.Raise(e.breakPoint != 0 ? e.breakPoint : 3, null);
                    }
                }catch{
                    pOnGetReward.Raise(e.breakPoint != 0 ? e.breakPoint : 3, null);
                }
            });
        }

        /// <summary>
        /// Unlike the world-boss wrappers, it sends the request after the login attempt whether or
        /// not that login succeeded.
        /// </summary>
        public static void submitRequestWithLogin(string pUrl, List<KeyValue> keyValue, Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true) {
            if(connected){
                submitRequest(pUrl, keyValue, onResponsed, pEncryptIn, pEncryptOut);
            }else{
                login((result) => {
                    submitRequest(pUrl, keyValue, onResponsed, pEncryptIn, pEncryptOut);
                }, false);
            }
        }

        /// <summary>
        /// Builds URL_MAIN/sub-path/in/out with the flags written as 1 or 0. Example:
        /// "player/autologin" with the defaults becomes ".../player/autologin/1/1", and the
        /// leaderboard calls with (true, false) end in "/1/0". simulateOffline adds "p" to the
        /// sub-path, so the request goes to "player/autologinp/1/1".
        /// </summary>
        private static void submitRequest(string pSubUrl, List<KeyValue> keyValue, Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true) {
            string url = string.Format("{0}/{1}/{2}/{3}" , URL_MAIN, pSubUrl, pEncryptIn ? 1 : 0, pEncryptOut ? 1 : 0);
            if(GameConfig.simulateOffline) {
                url = string.Format("{0}/{1}/{2}/{3}" , URL_MAIN, pSubUrl + "p", pEncryptIn ? 1 : 0, pEncryptOut ? 1 : 0);
            }
            try
            {
                UnityEngine.WWWForm form = new UnityEngine.WWWForm();

                if (keyValue != null && keyValue.Count > 0)
                {
                    for (int i = 0; i < keyValue.Count; i++)
                    {
                        // Encrypts both the field name and the value and writes them back into the
                        // caller's KeyValue objects. After this call the caller's list holds the
                        // encrypted text.
                        if (pEncryptIn)
                        {
                            keyValue[i].key = encryption.encryptValue(keyValue[i].key);
                            keyValue[i].value = encryption.encryptValue(keyValue[i].value);

                            form.AddField(keyValue[i].key, keyValue[i].value);
                        }
                        else
                        {
                            form.AddField(keyValue[i].key, keyValue[i].value);
                        }
                    }
                }
                else
                {
                    // With a null or empty list, one placeholder field is posted so the form body
                    // is never empty.
                    form.AddField("key", "value");
                }
                sendRequest(form, url, onResponsed, pEncryptOut);
            }
            catch (Exception ex)
            {
                // Any exception while building or sending the form is reported as a failed send
                // with breakPoint 0. It is then logged to the console and to Answers with the URL
                // and the fields serialized.
                onResponsed.Raise(new RequestResponse() { error = true, message = ex.ToString(), sendSuccess = false });

                UnityEngine.Debug.LogError(ex.ToString());

                var fieldsJson = (keyValue != null) ? UnityEngine.JsonUtility.ToJson(keyValue) : string.Empty;
                var results = new Dictionary<string, object>();
                results.Add("url", url);
                results.Add("fieldsJson", fieldsJson);
                Answers.LogCustom("RServer:submitRequest", results);
            }
        }

        private static IEnumerator iESendRequest(UnityEngine.WWWForm pForm, string pUrl, Action<RequestResponse> onResponsed, bool pEncryptOut) {
            UnityEngine.WWW w = new UnityEngine.WWW(pUrl, pForm);
            yield return w;
            handleResponse(w, onResponsed, pEncryptOut);
        }

        /// <summary>
        /// Starts the POST and asks WaitUtil to run the handler once request.isDone is true. The
        /// request is disposed only after handleResponse has raised the callback.
        /// </summary>
        private static void sendRequest(UnityEngine.WWWForm pForm, string pUrl, Action<RequestResponse> onResponsed, bool pEncryptOut) {
            var request = UnityEngine.Networking.UnityWebRequest.Post(pUrl, pForm);
            request.Send();
            WaitUtil.Start(() => {
                handleResponse(request, onResponsed, pEncryptOut);
                request.Dispose();
            }, () => { return request.isDone; });
        }

        private static void handleResponse(UnityEngine.WWW w, Action<RequestResponse> onResponsed, bool pEncryptOut) {
            RequestResponse response = new RequestResponse();
            response.breakPoint = 0;
            try{
                if (!string.IsNullOrEmpty(w.error))
                {
                    UnityEngine.Debug.LogError("RServer: " + w.url + "\n" + w.error );
                    response.breakPoint = 1;
                    response.sendSuccess = false;
                    response.error = true;
                    response.message = w.error;
                    response.text = w.text;
                }
                else
                {
                    response.sendSuccess = true;
                    response.error = false;
                    response.text = w.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();
                    if(w.text.Contains("Fatal error")) {
                        response.breakPoint = 4;
                        response.error = true;
                        response.message = response.text;
                    }else{
                        if (pEncryptOut)
                        {
                            response.breakPoint = 2;
                            response.text = encryption.decryptValue(response.text);
                        }

                        var json = JSON.Parse(response.text);
                        if (json != null)
                        {
                            response.breakPoint = 3;
                            response.error = json.GetString("result", string.Empty) == "error";
                            response.message = json.GetString("message", string.Empty) + json[0].GetString("message", string.Empty);
                        }
                        response.breakPoint = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                response.error = true;
                response.message = ex.ToString();

                var results = new Dictionary<string, object>();
                results.Add("url", w.url);
                results.Add("breakPoint", response.breakPoint.ToString());
                Answers.LogCustom("RServer:handleResponse", results);
            }
            onResponsed.Raise(response);
        }

        /// <summary>
        /// breakPoint records the last parsing stage reached and is reset to 0 only when every
        /// stage completes. After an exception, 2 means decryption or the JSON parse of a decrypted
        /// body failed, and 3 means reading result or message failed. A plain-body parse failure
        /// stays at 0.
        /// </summary>
        private static void handleResponse(UnityEngine.Networking.UnityWebRequest request, Action<RequestResponse> onResponsed, bool pEncryptOut) {
            RequestResponse response = new RequestResponse();
            response.breakPoint = 0;
            try{
                if (request.isError)
                {
                    response.breakPoint = 1;
                    response.error = true;
                    response.message = request.error;
                    response.sendSuccess = false;
                    // The body is kept even on a transport error so callers can log what came
                    // back.
                    response.text = request.downloadHandler.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();
                    UnityEngine.Debug.LogError("Response Code: " + request.responseCode);
                }
                else
                {
                    response.sendSuccess = true;
                    // Strips the meta charset tag and surrounding whitespace before the "Fatal
                    // error" check and before decryption, so neither has to handle that prefix.
                    response.text = request.downloadHandler.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();
                    
                    if(request.responseCode == 200)
                    {
                        // A body containing "Fatal error" is treated as a server failure. It is
                        // not decrypted, and the whole body becomes the message with breakPoint 4.
                        if(response.text.Contains("Fatal error")) {
                            response.breakPoint = 4;
                            response.error = true;
                            response.message = response.text;
                        }else{
                            response.error = false;
                            if (pEncryptOut)
                            {
                                response.breakPoint = 2;
                                response.text = encryption.decryptValue(response.text);
                            }

                            var json = JSON.Parse(response.text);
                            if (json != null)
                            {
                                response.breakPoint = 3;
                                // Marks an error only when the top-level result field equals
                                // "error". The message is the top-level message followed by the
                                // first element's message, and either may be empty.
                                response.error = json.GetString("result", string.Empty) == "error";
                                response.message = json.GetString("message", string.Empty) + json[0].GetString("message", string.Empty);
                            }
                            // Reached only when decryption and parsing both finished, so a fully
                            // handled reply always reports breakPoint 0.
                            response.breakPoint = 0;
                        }
                    }
                    else
                    {
                        // A non-200 status leaves sendSuccess true but sets error, and the message
                        // is the numeric code, for example "404".
                        response.error = true;
                        response.message = request.responseCode.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // sendSuccess keeps whatever value was set before the throw, so a failure after
                // the transport check reports a successful send together with an error.
                response.error = true;
                response.message = ex.ToString();

                var results = new Dictionary<string, object>();
                results.Add("url", request.url);
                results.Add("breakPoint", response.breakPoint.ToString());
                Answers.LogCustom("RServer:handleResponse", results);

                UnityEngine.Debug.LogError(request.url + "\n" );
            }
            // Raised exactly once for each handled request, outside the try, so even a failed
            // parse reaches the caller.
            onResponsed.Raise(response);
        }

        /// <summary>
        /// Same form building as submitRequest, but the caller supplies the full URL. No
        /// encryption-flag segments are added, so the server is not told about pEncryptIn or
        /// pEncryptOut through the path. simulateOffline adds "p" to the end of the whole URL.
        /// </summary>
        private static void submitRequest2(string url, List<KeyValue> keyValue, Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true) {
            try
            {
                if(GameConfig.simulateOffline) {
                    url += "p";
                }
                UnityEngine.WWWForm form = new UnityEngine.WWWForm();

                if (keyValue != null && keyValue.Count > 0)
                {
                    for (int i = 0; i < keyValue.Count; i++)
                    {
                        if (pEncryptIn)
                        {
                            keyValue[i].key = encryption.encryptValue(keyValue[i].key);
                            keyValue[i].value = encryption.encryptValue(keyValue[i].value);

                            form.AddField(keyValue[i].key, keyValue[i].value);
                        }
                        else
                        {
                            form.AddField(keyValue[i].key, keyValue[i].value);
                        }
                    }
                }
                else
                {
                    form.AddField("key", "value");
                }
                sendRequest(form, url, onResponsed, pEncryptOut);
            }
            catch (Exception ex)
            {
                onResponsed.Raise(new RequestResponse() { error = true, message = ex.ToString(), sendSuccess = false });

                UnityEngine.Debug.LogError(ex.ToString());

                var fieldsJson = (keyValue != null) ? UnityEngine.JsonUtility.ToJson(keyValue) : string.Empty;
                var results = new Dictionary<string, object>();
                results.Add("url", url);
                results.Add("fieldsJson", fieldsJson);
                Answers.LogCustom("RServer:submitRequest2", results);
            }
        }

        #region misc

        /// <summary>
        /// Returns the synced server time plus the unscaled seconds elapsed since the sync.
        /// Example: server time 12:00:00 taken at unscaledTime 100, then read at 130, gives
        /// 12:00:30. Before any sync it starts getDate and returns null, and the mCheckingDate
        /// guard keeps repeated calls from stacking requests.
        /// </summary>
        public static DateTime? getCurrentTime() {
            if(mStartSeverTime != null) {
                var time = mStartSeverTime.Value.AddSeconds(UnityEngine.Time.unscaledTime - mStartUnscaledTime);
                return time;
            }else{
                getDate(null);
            }
            return null;
        }

        private static DateTime ConvertDateString(string pDateStr) {
            DateTime date = DateTime.MinValue;
            if(DateTime.TryParse(pDateStr, out date))
            {
                return date;
            }
            return date;
        }

        #endregion

        /// <summary>
        /// Marked Serializable so JsonUtility can write it into the error logs. Its fields are
        /// public and mutable because submitRequest overwrites them with encrypted text.
        /// </summary>
        [Serializable]
        public class KeyValue{
            public string key;
            public string value;

            public KeyValue(string pKey, string pValue) {
                this.key = pKey;
                this.value = pValue;
            }
        }

        /// <summary>
        /// sendSuccess reports only whether the transport worked, and error also covers server-side
        /// and parse failures. breakPoint is 1 for transport errors, 4 for fatal-error bodies, and
        /// otherwise the last parsing stage reached, or 0 when every stage finished.
        /// </summary>
        [Serializable]
        public class RequestResponse{
            public int breakPoint;
            public bool sendSuccess;
            public string text;
            public bool error;
            public string message;
        }

    }

}
