// Stand-in for the maker's common library: the JSON types the workers call, handing the parsing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Nature.Common.Json
{
    public static class JsonTextParser
    {
        /// <summary>
        /// Returns a JsonObject, a JsonArray or the plain value (string, long, double, bool or null);
        /// text that is not JSON throws.
        /// </summary>
        public static object ParseText(string text)
        {
            return Wrap(JToken.Parse(text));
        }

        internal static object Wrap(JToken token)
        {
            if (token is JObject)
            {
                return new JsonObject((JObject)token);
            }
            if (token is JArray)
            {
                return new JsonArray(token.Select(Wrap));
            }
            return token == null ? null : ((JValue)token).Value;
        }
    }

    public class JsonObject
    {
        private readonly JObject obj;

        internal JsonObject(JObject obj)
        {
            this.obj = obj;
        }

        public object getAttribute(string name)
        {
            return JsonTextParser.Wrap(obj[name]);
        }
    }

    public class JsonArray
    {
        public List<object> Items { get; private set; }

        public JsonArray() : this(Enumerable.Empty<object>())
        {
        }

        internal JsonArray(IEnumerable<object> items)
        {
            Items = items.ToList();
        }

        public int Count
        {
            get { return Items.Count; }
        }
    }
}
