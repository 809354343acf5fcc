/*
 * Stand-in for the Albion.Network library, which no registry here serves: a receiver that decodes
 * the game's Photon UDP payloads one at a time and calls the handlers subscribed through
 * ReceiverBuilder.
 */
namespace Albion.Network;

public interface IPhotonReceiver
{
    /// <summary>
    /// Decodes one UDP payload; a malformed payload throws.
    /// </summary>
    void ReceivePacket(byte[] payload);
}
