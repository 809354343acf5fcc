/*
 * Shape of one market order sent to the server; the default JSON serializer uses these snake_case
 * property names as the field names.
 */
namespace DravoMex;

public class IngestOrderPayload
{
    public string item_id { get; set; } = string.Empty;
    public int quality { get; set; } = 1;
    public long unit_price_silver { get; set; }
    public int amount { get; set; } = 1;
    public string auction_type { get; set; } = "offer";
    public int location_id { get; set; }
    public string city_name { get; set; } = "Unknown";
}
