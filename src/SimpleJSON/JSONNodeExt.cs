/*
 * Extension getters that read a typed value under a key from a JSON node and return the caller's
 * default when the node is null, the keyed value compares equal to null, or anything throws. All
 * four getters follow the same pattern: check, explicitly convert, and catch everything.
 */
namespace SimpleJSON
{
    public static class JSONNodeExt
    {
        public static string GetString(this JSONNode node, string key, string defaultVal = "")
        {
            try
            {
                // The indexer is evaluated twice, once for the null test and again for the
                // conversion.
                if (node != null && node[key] != null)
                    return (string)node[key];
                return defaultVal;
            }
            catch
            {
                // Any exception from the lookup or the explicit conversion is swallowed, so a
                // value that cannot convert yields the default.
                return defaultVal;
            }

        }
        public static bool GetBoolean(this JSONNode node, string key, bool defaultVal = false)
        {
            try
            {
                if (node != null && node[key] != null)
                    return (bool)node[key];
                return defaultVal;
            }
            catch
            {
                return defaultVal;
            }

        }
        public static int GetInt(this JSONNode node, string key, int defaultVal = 0)
        {
            try
            {
                if (node != null && node[key] != null)
                    return (int)node[key];
                return defaultVal;
            }
            catch
            {
                return defaultVal;
            }

        }
        public static float GetFloat(this JSONNode node, string key, float defaultVal = 0.0f)
        {
            try
            {
                if (node != null && node[key] != null)
                    return (float)node[key];
                return defaultVal;
            }
            catch
            {
                return defaultVal;
            }

        }
    }
}
