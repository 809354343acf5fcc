/*
 * Stand-in for the Albion.Network library, which no registry here serves: collects the response
 * handlers by the game's operation code and builds the Photon receiver that calls them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Albion.Network;

public class ReceiverBuilder
{
    private readonly Dictionary<int, Action<Dictionary<byte, object?>>> responseHandlers = new();

    public static ReceiverBuilder Create() => new();

    /// <summary>
    /// T is built from the response's parameter dictionary through its constructor that takes
    /// that dictionary. The handler's task is not awaited, so the capture thread goes on at once.
    /// </summary>
    public ReceiverBuilder SubscribeResponse<T>(int operationCode, Func<T, Task> handler)
    {
        responseHandlers[operationCode] = parameters => _ = handler((T)Activator.CreateInstance(typeof(T), parameters)!);
        return this;
    }

    public IPhotonReceiver Build() => new PhotonReceiver(new Dictionary<int, Action<Dictionary<byte, object?>>>(responseHandlers));
}
