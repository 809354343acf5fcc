/*
 * Captures game UDP traffic on every network adapter, hands each payload to a Photon receiver, and
 * turns decoded market responses into batches uploaded to the site. Join and cluster-change
 * responses set the tracked location, which order batches fall back to when an order carries no
 * location of its own. Order handlers filter and rescale prices, then UploadBatchAsync posts the
 * batch and reports through the events. The receiver is built once in the constructor, so Start
 * and Stop can be called again without rebuilding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SharpPcap;
using PacketDotNet;
using Albion.Network;
using AlbionDataAvalonia.Locations;
using AlbionDataAvalonia.Network.Responses;

namespace DravoMex;

public class AlbionPacketSniffer : IDisposable
{
    /// <summary>
    /// Each code is paired with one response type in InitReceiver.
    /// </summary>
    private const int JoinOperationCode = 2;
    private const int ChangeClusterOperationCode = 41;
    private const int AuctionGetOffersOperationCode = 81;
    private const int AuctionGetRequestsOperationCode = 82;
    private const int AuctionGetLoadoutOffersOperationCode = 458;

    /// <summary>
    /// Holds only adapters that opened; guarded by deviceLock because Start, Stop and
    /// ActiveDeviceCount can run on different threads.
    /// </summary>
    private readonly List<ILiveDevice> activeDevices = new();
    private readonly object deviceLock = new();
    private IPhotonReceiver? receiver;
    /// <summary>
    /// Shared by every upload; a request taking over 10 seconds throws and is logged as a
    /// connection error, and that batch is dropped.
    /// </summary>
    private readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(10) };
    private string serverUrl = "https://syvavo.example";
    private string? deviceToken;
    /// <summary>
    /// Last location from a join or cluster change, used for orders without a LocationId; null
    /// until the first such response.
    /// </summary>
    private string? currentLocationId;
    /// <summary>
    /// Lets the missing-location warning fire once; reset whenever the tracked location changes.
    /// </summary>
    private bool warnedMissingLocation;
    private bool isRunning;

    /// <summary>
    /// Changed with Interlocked because packets from several adapters arrive on separate capture
    /// threads.
    /// </summary>
    private long capturedPackets;
    private long uploadedOrders;

    public event Action<long>? OnPacketCaptured;
    /// <summary>
    /// Raised after a successful upload with the order count, the city name and the first item id
    /// of the batch.
    /// </summary>
    public event Action<int, string, string>? OnOrdersUploaded;
    public event Action<string>? OnLog;

    public bool IsRunning => isRunning;
    public long CapturedPackets => Interlocked.Read(ref capturedPackets);
    public long UploadedOrders => Interlocked.Read(ref uploadedOrders);
    /// <summary>
    /// Read under deviceLock so the count is not taken while Start or Stop is changing the list.
    /// </summary>
    public int ActiveDeviceCount { get { lock (deviceLock) return activeDevices.Count; } }

    public AlbionPacketSniffer()
    {
        InitReceiver();
    }

    /// <summary>
    /// Location responses update currentLocationId; offer and loadout-offer responses are uploaded
    /// as "offer", request responses as "request".
    /// </summary>
    private void InitReceiver()
    {
        var builder = ReceiverBuilder.Create();

        // Subscribe to Location and Area Transitions
        builder.SubscribeResponse<JoinResponse>(JoinOperationCode, (resp) =>
        {
            UpdateTrackedLocation(resp.RawLocationId);
            return Task.CompletedTask;
        });

        builder.SubscribeResponse<ChangeClusterResponse>(ChangeClusterOperationCode, (resp) =>
        {
            UpdateTrackedLocation(resp.Destination);
            return Task.CompletedTask;
        });

        builder.SubscribeResponse<AuctionGetOffersResponse>(AuctionGetOffersOperationCode, (resp) =>
        {
            return HandleOrdersAsync(resp.marketOrders, "offer");
        });

        builder.SubscribeResponse<AuctionGetRequestsResponse>(AuctionGetRequestsOperationCode, (resp) =>
        {
            return HandleOrdersAsync(resp.marketOrders, "request");
        });

        builder.SubscribeResponse<AuctionGetLoadoutOffersResponse>(AuctionGetLoadoutOffersOperationCode, (resp) =>
        {
            return HandleOrdersAsync(resp.marketOrders, "offer");
        });

        receiver = builder.Build();
    }

    /// <summary>
    /// Opens every adapter the capture driver lists; one that fails is logged and skipped, and the
    /// sniffer counts as running only if at least one opened. While running this does nothing, so a
    /// new url or token must go through UpdateServerUrl or UpdateToken.
    /// </summary>
    public void Start(string url, string token)
    {
        if (isRunning) return;

        serverUrl = string.IsNullOrWhiteSpace(url) ? "https://syvavo.example" : url.TrimEnd('/');
        deviceToken = token;

        lock (deviceLock)
        {
            activeDevices.Clear();
            CaptureDeviceList devices;
            try
            {
                devices = CaptureDeviceList.Instance;
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("[Npcap] Aygıt listesi alınamadı: " + ex.Message);
                return;
            }

            if (devices == null || devices.Count == 0)
            {
                OnLog?.Invoke("[Npcap] Ağ adaptörü bulunamadı. Npcap kurulu mu?");
                return;
            }

            foreach (var dev in devices)
            {
                try
                {
                    dev.OnPacketArrival += Device_OnPacketArrival;
                    var config = new DeviceConfiguration
                    {
                        Mode = DeviceModes.MaxResponsiveness,
                        ReadTimeout = 1000
                    };
                    dev.Open(config);
                    // The filter passes only UDP on ports 5055 and 5056 to the handler.
                    dev.Filter = "udp and (port 5055 or port 5056)";
                    dev.StartCapture();
                    activeDevices.Add(dev);
                    OnLog?.Invoke($"[Npcap] Dinleme başladı: {dev.Description ?? dev.Name}");
                }
                catch (Exception ex)
                {
                    // A failed adapter loses its handler and is closed again, so it is not left
                    // open outside the list and a later Start attaches the handler only once.
                    dev.OnPacketArrival -= Device_OnPacketArrival;
                    try { dev.Close(); } catch { }
                    OnLog?.Invoke($"[Npcap] Aygıt açılamadı ({dev.Name}): {ex.Message}");
                }
            }
            // If every adapter failed, isRunning stays false and a later Start retries from
            // scratch.
            isRunning = activeDevices.Count > 0;
        }

        if (isRunning)
        {
            OnLog?.Invoke($"[Sniffer] Albion Online Photon UDP (5055/5056) aktif. {ActiveDeviceCount} ağ kartı izleniyor.");
        }
        else
        {
            OnLog?.Invoke("[Sniffer] Hiçbir ağ aygıtı açılamadı. Lütfen yönetici olarak çalıştırmayı veya Npcap kontrolünü deneyin.");
        }
    }

    /// <summary>
    /// Takes effect on the next upload; an empty token sends requests without an Authorization
    /// header.
    /// </summary>
    public void UpdateToken(string token)
    {
        deviceToken = token;
    }

    public void UpdateServerUrl(string url)
    {
        if (!string.IsNullOrWhiteSpace(url))
        {
            serverUrl = url.TrimEnd('/');
        }
    }

    /// <summary>
    /// Errors on one adapter are swallowed so the others still close and the list is always
    /// cleared.
    /// </summary>
    public void Stop()
    {
        if (!isRunning) return;
        lock (deviceLock)
        {
            foreach (var dev in activeDevices)
            {
                try
                {
                    dev.OnPacketArrival -= Device_OnPacketArrival;
                    dev.StopCapture();
                    dev.Close();
                }
                catch { }
            }
            activeDevices.Clear();
            isRunning = false;
        }
        OnLog?.Invoke("[Sniffer] Dinleme durduruldu.");
    }

    /// <summary>
    /// Only UDP packets with a non-empty payload are counted and forwarded; any parse or receiver
    /// exception is dropped here instead of reaching the capture thread.
    /// </summary>
    private void Device_OnPacketArrival(object sender, PacketCapture e)
    {
        try
        {
            var rawPacket = e.GetPacket();
            var packet = Packet.ParsePacket(rawPacket.LinkLayerType, rawPacket.Data);
            var udp = packet.Extract<UdpPacket>();

            if (udp == null || udp.PayloadData == null || udp.PayloadData.Length == 0) return;

            long count = Interlocked.Increment(ref capturedPackets);
            OnPacketCaptured?.Invoke(count);

            // Feed payload to Photon Receiver DLL
            receiver?.ReceivePacket(udp.PayloadData);
        }
        catch
        {
            // Ignore malformed packets
        }
    }

    /// <summary>
    /// Prefers the resolved market location's id over the location's own id, and logs only when the
    /// result differs case-insensitively from the current one.
    /// </summary>
    private void UpdateTrackedLocation(string? rawLocation)
    {
        if (string.IsNullOrWhiteSpace(rawLocation)) return;

        var loc = AlbionLocations.ResolveLocation(rawLocation.Trim());
        var mappedId = loc.MarketLocation?.Id ?? loc.Id;

        // Fall back to the raw location id when it cannot be mapped
        if (string.IsNullOrWhiteSpace(mappedId) || mappedId == "-0002" || mappedId == "-0001")
        {
            mappedId = rawLocation.Trim();
        }

        if (!string.Equals(currentLocationId, mappedId, StringComparison.OrdinalIgnoreCase))
        {
            currentLocationId = mappedId;
            warnedMissingLocation = false;
            OnLog?.Invoke($"[Konum] Şehir/Pazar algılandı: {ResolveCity(currentLocationId)} ({currentLocationId})");
        }
    }

    /// <summary>
    /// The order's own LocationId wins over the tracked location; orders without an item id or
    /// whose rescaled price is zero or less are dropped. cityName ends as the city of the last
    /// order looked at and sampleItem as the first item id, both used only for logs and the upload
    /// event.
    /// </summary>
    private async Task HandleOrdersAsync(List<AlbionDataAvalonia.Network.Models.MarketOrder> orders, string auctionType)
    {
        if (orders == null || orders.Count == 0) return;

        var payloadBatch = new List<IngestOrderPayload>(orders.Count);
        string cityName = "Caerleon";
        string sampleItem = "";

        foreach (var o in orders)
        {
            if (string.IsNullOrEmpty(o.ItemTypeId)) continue;

            var activeCity = !string.IsNullOrWhiteSpace(o.LocationId) ? o.LocationId : currentLocationId;
            // When neither source has a location the warning is logged once, and the order is
            // still kept with city Caerleon and location_id 0.
            if (string.IsNullOrWhiteSpace(activeCity) && !warnedMissingLocation)
            {
                warnedMissingLocation = true;
                OnLog?.Invoke("[Konum] Henüz harita değişimi yakalanmadı. Doğru şehir tespiti için pazardan/kapıdan 1 kez girip çıkın.");
            }

            string resolvedCity = ResolveCity(activeCity);
            cityName = resolvedCity;
            if (string.IsNullOrEmpty(sampleItem)) sampleItem = o.ItemTypeId;

            // Albion ingame prices are fixed at 10,000 scales
            long priceSilver = (long)Math.Round(o.UnitPriceSilver / 10000.0);

            if (priceSilver <= 0) continue;

            int locId = 0;
            if (!string.IsNullOrWhiteSpace(activeCity))
            {
                // The part before the first dash becomes location_id: "3004-HellDen" gives 3004,
                // and a non-numeric part leaves it 0.
                var cleaned = activeCity.Trim().Split('-')[0];
                int.TryParse(cleaned, out locId);
            }

            // quality and amount fall back to 1 when the order has zero or a negative value.
            payloadBatch.Add(new IngestOrderPayload
            {
                item_id = o.ItemTypeId,
                quality = o.QualityLevel > 0 ? o.QualityLevel : 1,
                unit_price_silver = priceSilver,
                amount = o.Amount > 0 ? (int)o.Amount : 1,
                auction_type = auctionType,
                location_id = locId,
                city_name = resolvedCity
            });
        }

        if (payloadBatch.Count == 0) return;

        await UploadBatchAsync(payloadBatch, cityName, sampleItem);
    }

    /// <summary>
    /// Posts the batch as a JSON array to {serverUrl}/api/market/ingest. Success adds to
    /// uploadedOrders and raises OnOrdersUploaded; a failing status logs the response body; any
    /// exception is logged and swallowed, so a failed batch is dropped without retry and callers
    /// never see an error.
    /// </summary>
    public async Task UploadBatchAsync(List<IngestOrderPayload> batch, string cityName, string sampleItem)
    {
        try
        {
            var endpoint = $"{serverUrl}/api/market/ingest";
            using var req = new HttpRequestMessage(HttpMethod.Post, endpoint);
            if (!string.IsNullOrEmpty(deviceToken))
            {
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", deviceToken);
            }

            var json = JsonSerializer.Serialize(batch);
            req.Content = new StringContent(json, Encoding.UTF8, "application/json");

            var res = await http.SendAsync(req);
            if (res.IsSuccessStatusCode)
            {
                Interlocked.Add(ref uploadedOrders, batch.Count);
                OnOrdersUploaded?.Invoke(batch.Count, cityName, sampleItem);
                OnLog?.Invoke($"[Canlı Yükleme] {cityName}: {batch.Count} pazar emri gönderildi ({sampleItem}).");
            }
            else
            {
                var err = await res.Content.ReadAsStringAsync();
                OnLog?.Invoke($"[Yükleme Hatası] HTTP {(int)res.StatusCode}: {err}");
            }
        }
        catch (Exception ex)
        {
            OnLog?.Invoke($"[Bağlantı Hatası] Veri sunucuya gönderilemedi: {ex.Message}");
        }
    }

    /// <summary>
    /// Numeric ids pass through int parsing so leading zeros drop, e.g. "0007" becomes "7" and maps
    /// to Thetford; ids with a suffix such as "1000-HellDen" are matched as written. Blank input
    /// gives Caerleon and an unknown id is returned trimmed.
    /// </summary>
    public static string ResolveCity(string? locationId)
    {
        if (string.IsNullOrWhiteSpace(locationId)) return "Caerleon";
        var clean = locationId.Trim();

        string normalized;
        if (int.TryParse(clean, out int intLoc)) normalized = intLoc.ToString();
        else normalized = clean;

        return normalized switch
        {
            "3003" => "Black Market",
            "3013" or "3005" or "3003-HellDen" => "Caerleon",
            "1002" or "1301" or "1000-HellDen" => "Lymhurst",
            "2301" or "2004" or "2000-HellDen" => "Bridgewatch",
            "4002" or "4301" or "4000-HellDen" => "Fort Sterling",
            "0000-HellDen" or "7" or "301" => "Thetford",
            "3301" or "3008" or "3004-HellDen" => "Martlock",
            "5003" or "5000-HellDen" => "Brecilien",
            _ => clean,
        };
    }

    /// <summary>
    /// Stops capture before disposing the HttpClient that uploads use.
    /// </summary>
    public void Dispose()
    {
        Stop();
        http.Dispose();
    }
}
