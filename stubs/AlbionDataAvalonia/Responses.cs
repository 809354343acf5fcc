/*
 * Stand-in for the AlbionDataAvalonia library, which no registry here serves: the operation
 * responses the sniffer subscribes to, each built by the Photon receiver from the response's
 * parameter dictionary. The parameter keys read here:
 *   JoinResponse                     8  the location id, a string
 *   ChangeClusterResponse            0  the destination location id, a string
 *   AuctionGet...Response (three)    0  a string[], each string one market order's JSON
 */
using System.Collections.Generic;
using AlbionDataAvalonia.Network.Models;

namespace AlbionDataAvalonia.Network.Responses;

public class JoinResponse
{
    public JoinResponse(Dictionary<byte, object?> parameters)
    {
        RawLocationId = parameters.GetValueOrDefault((byte)8) as string;
    }

    public string? RawLocationId { get; }
}

public class ChangeClusterResponse
{
    public ChangeClusterResponse(Dictionary<byte, object?> parameters)
    {
        Destination = parameters.GetValueOrDefault((byte)0) as string;
    }

    public string? Destination { get; }
}

/// <summary>
/// Shared by the three auction responses. A missing parameter gives no orders; an order that is
/// not valid JSON throws, and the response is dropped.
/// </summary>
public abstract class AuctionOrdersResponse
{
    public readonly List<MarketOrder> marketOrders = new();

    protected AuctionOrdersResponse(Dictionary<byte, object?> parameters)
    {
        if (parameters.GetValueOrDefault((byte)0) is object[] orders)
        {
            foreach (var order in orders)
            {
                marketOrders.Add(MarketOrder.FromJson((string)order));
            }
        }
    }
}

public class AuctionGetOffersResponse : AuctionOrdersResponse
{
    public AuctionGetOffersResponse(Dictionary<byte, object?> parameters) : base(parameters) { }
}

public class AuctionGetRequestsResponse : AuctionOrdersResponse
{
    public AuctionGetRequestsResponse(Dictionary<byte, object?> parameters) : base(parameters) { }
}

public class AuctionGetLoadoutOffersResponse : AuctionOrdersResponse
{
    public AuctionGetLoadoutOffersResponse(Dictionary<byte, object?> parameters) : base(parameters) { }
}
