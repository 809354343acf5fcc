/*
 * Tests of AlbionPacketSniffer joined as MainWindow joins it: new, Start(url, token), then its
 * events and counters. Responses go as real UDP datagrams to 127.0.0.1:5055 and are captured on
 * loopback through libpcap, so these tests need root. Each datagram is captured once on lo and once
 * on the "any" device, so they look at what was sent, not at how often.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DravoMex;
using Xunit;

namespace DravoMex.Tests;

public class AlbionPacketSnifferTests
{
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(10);

    private static string Order(string item, string? location, long price, int quality = 2, long amount = 3) =>
        "{\"Id\":7,\"ItemTypeId\":\"" + item + "\""
        + (location == null ? "" : ",\"LocationId\":\"" + location + "\"")
        + $",\"QualityLevel\":{quality},\"EnchantmentLevel\":0,\"UnitPriceSilver\":{price},\"Amount\":{amount},\"AuctionType\":\"offer\"}}";

    /// <summary>
    /// An operation response with the game's operation code in parameter 253 and one more parameter.
    /// </summary>
    private static Dictionary<byte, object> Response(object code, byte key, object value) => new() { [253] = code, [key] = value };

    private static void Send(params Dictionary<byte, object>[] responses)
    {
        using var udp = new UdpClient();
        foreach (var response in responses)
        {
            var packet = PhotonEncoder.ResponsePacket(response);
            udp.Send(packet, packet.Length, "127.0.0.1", 5055);
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Starts the sniffer against the server and gives the capture threads a second to open.
    /// </summary>
    private static AlbionPacketSniffer StartSniffer(FakeIngestServer server, ConcurrentQueue<string> log)
    {
        var sniffer = new AlbionPacketSniffer();
        sniffer.OnLog += log.Enqueue;
        sniffer.Start(server.Url, "tok");
        Assert.True(sniffer.IsRunning, string.Join("\n", log));
        Thread.Sleep(1000);
        return sniffer;
    }

    [Fact]
    public void OffersAndRequestsAreUploaded()
    {
        using var server = new FakeIngestServer();
        var log = new ConcurrentQueue<string>();
        var uploaded = new ConcurrentQueue<(int, string, string)>();
        using var sniffer = StartSniffer(server, log);
        sniffer.OnOrdersUploaded += (count, city, item) => uploaded.Enqueue((count, city, item));

        Send(Response((byte)2, 8, "0301"),
             Response((byte)81, 0, new[]
             {
                 Order("T4_BAG", null, 1234560000, quality: 0, amount: 0),
                 Order("T5_CAPE", "3004-HellDen", 50000),
                 Order("", "3005", 50000),
                 Order("T6_MAIN_SWORD", null, 4000),
             }));
        const string offers = "[{\"item_id\":\"T4_BAG\",\"quality\":1,\"unit_price_silver\":123456,\"amount\":1,\"auction_type\":\"offer\",\"location_id\":7,\"city_name\":\"Thetford\"},"
            + "{\"item_id\":\"T5_CAPE\",\"quality\":2,\"unit_price_silver\":5,\"amount\":3,\"auction_type\":\"offer\",\"location_id\":3004,\"city_name\":\"Martlock\"}]";
        Assert.True(SpinWait.SpinUntil(() => server.Requests.Any(r => r.Body == offers), Patience), string.Join("\n", log));
        Assert.All(server.Requests, r => Assert.Equal(("/api/market/ingest", "Bearer tok"), (r.Path, r.Authorization)));
        Assert.True(SpinWait.SpinUntil(() => uploaded.Contains((2, "Thetford", "T4_BAG")), Patience));

        Send(Response((short)82, 0, new[] { Order("T4_BAG", "3008", 20000) }));
        Assert.True(SpinWait.SpinUntil(() => server.Requests.Any(r => r.Body.Contains("\"auction_type\":\"request\",\"location_id\":3008,\"city_name\":\"Martlock\"")), Patience));

        sniffer.Stop();
        Assert.False(sniffer.IsRunning);
        Assert.Equal(0, sniffer.ActiveDeviceCount);
    }

    [Fact]
    public void OrderBeforeAnyLocationWarnsAndGoesToCaerleon()
    {
        using var server = new FakeIngestServer();
        var log = new ConcurrentQueue<string>();
        using var sniffer = StartSniffer(server, log);

        Send(Response((byte)81, 0, new[] { Order("T4_BAG", null, 20000) }));

        Assert.True(SpinWait.SpinUntil(() => server.Requests.Any(r => r.Body.Contains("\"location_id\":0,\"city_name\":\"Caerleon\"")), Patience));
        Assert.Contains(log, line => line.StartsWith("[Konum] Henüz harita değişimi yakalanmadı."));
    }

    /// <summary>
    /// A refusing server and an unreachable one are both logged, and neither counts the orders.
    /// </summary>
    [Fact]
    public async Task FailedUploadIsLoggedAndNotCounted()
    {
        using var server = new FakeIngestServer(500, "db down");
        var log = new ConcurrentQueue<string>();
        using var sniffer = StartSniffer(server, log);

        Send(Response((byte)81, 0, new[] { Order("T4_BAG", "3005", 20000) }));

        Assert.True(SpinWait.SpinUntil(() => log.Contains("[Yükleme Hatası] HTTP 500: db down"), Patience), string.Join("\n", log));

        var closed = new FakeIngestServer();
        closed.Dispose();
        sniffer.UpdateServerUrl(closed.Url);
        await sniffer.UploadBatchAsync(new List<IngestOrderPayload> { new() }, "Caerleon", "T4_BAG");
        Assert.Contains(log, line => line.StartsWith("[Bağlantı Hatası] Veri sunucuya gönderilemedi: "));
        Assert.Equal(0, sniffer.UploadedOrders);
    }

    [Fact]
    public void ResolveCityMapsIdsToCities()
    {
        Assert.Equal("Thetford", AlbionPacketSniffer.ResolveCity("0007"));
        Assert.Equal("Martlock", AlbionPacketSniffer.ResolveCity("3004-HellDen"));
        Assert.Equal("Caerleon", AlbionPacketSniffer.ResolveCity(" "));
        Assert.Equal("9999", AlbionPacketSniffer.ResolveCity(" 9999 "));
    }
}
