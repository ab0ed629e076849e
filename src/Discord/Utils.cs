using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Discord
{
    public static class Utils
    {
        /// <summary>
        /// Webhook payloads name their fields in snake case (AvatarUrl is avatar_url) and leave
        /// out what is unset, so null members are skipped.
        /// </summary>
        static readonly JsonSerializer serializer = new JsonSerializer()
        {
            ContractResolver = new DefaultContractResolver() { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        public static JObject StructToJson(object value)
        {
            return JObject.FromObject(value, serializer);
        }
    }
}
