/*
 * Snapshot of the pairing state and counters that MainWindow.GetClientState hands to the local
 * bridge, which sends it as JSON to other local tools.
 */
namespace DravoMex;

/// <summary>
/// The string fields are null while unpaired or before a code has been issued.
/// </summary>
public class ClientPublicState
{
    public bool IsPaired { get; set; }
    public string? PairCode { get; set; }
    public string? UserName { get; set; }
    public string? Tier { get; set; }
    public long PacketsCount { get; set; }
    public long PricesCount { get; set; }
}
