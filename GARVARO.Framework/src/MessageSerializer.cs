/*
 * Converts message objects to and from XML text with XmlSerializer. Serialize uses the object's
 * runtime type, so DeserializeMessage must be called with that same type to read the text back.
 */
using System.Xml.Serialization;
using System.IO;

namespace GARVARO.Framework
{
    /// <summary>
    /// Serializes and deserializes our message types
    /// </summary>
    public static class MessageSerializer
    {
        public static T DeserializeMessage<T>(string messageContent)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            object obj = xs.Deserialize(new StringReader(messageContent));
            return (T)obj;
        }

        public static string Serialize(object message)
        {
            // A null message throws NullReferenceException here.
            XmlSerializer xs = new XmlSerializer(message.GetType());
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, message);
                return sw.ToString();
            }
        }
    }
}
