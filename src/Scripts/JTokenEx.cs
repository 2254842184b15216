/*
 * Reads a JSON token as T, falling back to a default only when the token is null.
 */
using Newtonsoft.Json.Linq;

namespace Scripts
{
    public static class JTokenEx
    {
        public static T GetValue<T>(this JToken token, T defaultValue)
        {
            return token != null ? token.Value<T>() : defaultValue;
        }
    }
}
