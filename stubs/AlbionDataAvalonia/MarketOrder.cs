/*
 * Stand-in for the AlbionDataAvalonia library, which no registry here serves: one market order as
 * the game sends it in an auction response, read from its JSON. Only the fields the sniffer uses
 * are kept; the others in the JSON are ignored.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlbionDataAvalonia.Network.Models;

public class MarketOrder
{
    public string? ItemTypeId { get; set; }
    /// <summary>
    /// The game sends it as a string or as a number; both are kept as written.
    /// </summary>
    [JsonConverter(typeof(StringOrNumberConverter))]
    public string? LocationId { get; set; }
    public int QualityLevel { get; set; }
    /// <summary>
    /// In the game's fixed scale of 10,000 per silver.
    /// </summary>
    public long UnitPriceSilver { get; set; }
    public long Amount { get; set; }

    /// <summary>
    /// Throws on JSON that is not an order object.
    /// </summary>
    public static MarketOrder FromJson(string json) => JsonSerializer.Deserialize<MarketOrder>(json)!;

    private sealed class StringOrNumberConverter : JsonConverter<string?>
    {
        public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            reader.TokenType == JsonTokenType.Number ? Encoding.UTF8.GetString(reader.ValueSpan) : reader.GetString();

        public override void Write(Utf8JsonWriter writer, string? value, JsonSerializerOptions options) =>
            writer.WriteStringValue(value);
    }
}
