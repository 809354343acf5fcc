/*
 * Stand-in for the AlbionDataAvalonia library, which no registry here serves: resolves a location
 * id to its location and the location whose market it uses, from a small table of the market
 * cities and their portals.
 */
using System.Collections.Generic;

namespace AlbionDataAvalonia.Locations;

public class AlbionLocation
{
    public AlbionLocation(string id) => Id = id;

    public string Id { get; }
    /// <summary>
    /// The location whose market this one uses; a city is its own market, and an unknown location
    /// has none.
    /// </summary>
    public AlbionLocation? MarketLocation { get; private set; }

    internal AlbionLocation WithMarket(AlbionLocation market)
    {
        MarketLocation = market;
        return this;
    }
}

public static class AlbionLocations
{
    private const string BlankId = "-0001";
    private const string UnknownId = "-0002";

    private static readonly Dictionary<string, AlbionLocation> Locations = BuildTable();

    /// <summary>
    /// Cities: 0007 Thetford, 1002 Lymhurst, 2004 Bridgewatch, 3003 Black Market, 3005 Caerleon,
    /// 3008 Martlock, 4002 Fort Sterling, 5003 Brecilien. Each portal uses its city's market.
    /// </summary>
    private static Dictionary<string, AlbionLocation> BuildTable()
    {
        var table = new Dictionary<string, AlbionLocation>();
        foreach (var id in new[] { "0007", "1002", "2004", "3003", "3005", "3008", "4002", "5003" })
        {
            var city = new AlbionLocation(id);
            table[id] = city.WithMarket(city);
        }
        foreach (var (portal, city) in new[] { ("0301", "0007"), ("1301", "1002"), ("2301", "2004"), ("3301", "3008"), ("4301", "4002") })
        {
            table[portal] = new AlbionLocation(portal).WithMarket(table[city]);
        }
        return table;
    }

    /// <summary>
    /// A blank id gives a location with id -0001, and an id not in the table one with id -0002 and
    /// no market.
    /// </summary>
    public static AlbionLocation ResolveLocation(string id)
    {
        if (string.IsNullOrWhiteSpace(id)) return new AlbionLocation(BlankId);
        return Locations.TryGetValue(id, out var location) ? location : new AlbionLocation(UnknownId);
    }
}
