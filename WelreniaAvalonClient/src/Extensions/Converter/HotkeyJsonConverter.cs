using System;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welrenia.Avalon.Client.Extensions.Converter;

/// <summary>
/// Writes a HotKey as {"Key": "F1", "ModifierKeys": "Control, Shift"} and reads it back.
/// </summary>
public class HotkeyJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(HotKey);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is not HotKey hotKey)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(nameof(HotKey.Key));
        writer.WriteValue(hotKey.Key.ToString());
        writer.WritePropertyName(nameof(HotKey.ModifierKeys));
        writer.WriteValue(hotKey.ModifierKeys.ToString());
        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;

        var json = JObject.Load(reader);
        var key = System.Enum.Parse<Key>((string)json[nameof(HotKey.Key)]);
        var modifierKeys = System.Enum.Parse<ModifierKeys>((string)json[nameof(HotKey.ModifierKeys)]);
        return new HotKey(key, modifierKeys);
    }
}
