/*
 * Contents of the per-user config.json that MainWindow reads and writes with System.Text.Json: the
 * paired device token, the server it was paired with and the chosen interface language.
 */
namespace DravoMex;

/// <summary>
/// Every field may be missing from the file, so each is nullable.
/// </summary>
public class ConfigData
{
    public string? DeviceToken { get; set; }
    public string? ServerUrl { get; set; }
    public string? Language { get; set; }
}
