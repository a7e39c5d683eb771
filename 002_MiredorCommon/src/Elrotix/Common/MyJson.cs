/*
 * Wraps System.Text.Json with one shared options instance, whose case-insensitive matching lets
 * payload names differ in case from the model's properties.
 */
using System.Text.Json;

namespace Elrotix.Common
{
    /// <summary>
    /// JSON序列化
    /// </summary>
    public static class MyJson
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// 反序列化；空文本返回默认值
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // Null or empty text gives default(T), which is null for classes and 0 for int;
            // whitespace-only or malformed JSON reaches the serializer, which throws
            // JsonException.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialize<T>(T value)
        {
            // Case-insensitivity only affects reading; output keeps the property names as
            // declared.
            return JsonSerializer.Serialize(value, Options);
        }
    }
}
