/*
 * Parses JSON or XML text into objects of a given type.
 */
using Newtonsoft.Json;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Plugin.AutoClosing.App.Extensions
{
    public static class StringExtensions
    {
        public static T FromJson<T>(this string source) where T : class
        {
            // Text such as {} yields an instance whose properties keep their defaults.
            return JsonConvert.DeserializeObject<T>(source);
        }

        public static T FromXml<T>(this string value)
        {
            using (TextReader sreader = new StringReader(value))
            {
                var serializer = new XmlSerializer(typeof(T));

                // With no resolver, references in the XML to external resources such as DTDs are
                // not fetched.
                var settings = new XmlReaderSettings { XmlResolver = null };

                using (var reader = XmlReader.Create(sreader, settings))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
        }
    }
}
