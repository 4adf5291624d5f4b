/*
 * Serializes any object to JSON or to XML text.
 */
using Newtonsoft.Json;

using System.IO;
using System.Xml.Serialization;

namespace Plugin.AutoClosing.App.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Reference loops are skipped instead of raising an error, and null members are
            // written out.
            var serializeSettings = new JsonSerializerSettings
            {
                Formatting = formatting,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            // A null source gives an empty string, not the JSON text null.
            return source != null ? JsonConvert.SerializeObject(source, serializeSettings) : string.Empty;
        }

        public static string ToXml<T>(this T source) where T : class
        {
            // The serializer is built for the static type T, not the runtime type of source.
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, source);
                return writer.ToString();
            }
        }
    }
}
