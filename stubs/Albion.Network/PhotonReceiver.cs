/*
 * Stand-in for the Albion.Network library, which no registry here serves: decodes Photon UDP
 * payloads. A payload is a 12-byte header (peerId u16, flags u8, commandCount u8, timestamp u32,
 * challenge i32) and its commands; reliable (6) and unreliable (7) commands carry a message, and
 * fragments (8) are gathered by their start sequence into one. Of the messages only operation
 * responses are decoded, and one is dispatched by the game's operation code in parameter 253. All
 * numbers are big-endian.
 */
using System;
using System.Collections.Generic;

namespace Albion.Network;

internal sealed class PhotonReceiver : IPhotonReceiver
{
    private const byte EncryptedFlag = 1;
    private const byte ReliableCommand = 6;
    private const byte UnreliableCommand = 7;
    private const byte FragmentCommand = 8;
    private const byte MessageSignal = 0xF3;
    private const byte OperationResponse = 3;
    private const byte GameOperationCodeKey = 253;

    private readonly Dictionary<int, Action<Dictionary<byte, object?>>> responseHandlers;
    /// <summary>
    /// Fragmented messages not yet whole, by start sequence; guarded by fragmentLock because every
    /// capture thread feeds the same receiver.
    /// </summary>
    private readonly Dictionary<int, FragmentedMessage> fragments = new();
    private readonly object fragmentLock = new();

    public PhotonReceiver(Dictionary<int, Action<Dictionary<byte, object?>>> responseHandlers)
    {
        this.responseHandlers = responseHandlers;
    }

    /// <summary>
    /// An encrypted payload is dropped whole.
    /// </summary>
    public void ReceivePacket(byte[] payload)
    {
        var reader = new PhotonReader(payload);
        reader.Skip(2);
        if (reader.ReadByte() == EncryptedFlag) return;
        int commandCount = reader.ReadByte();
        reader.Skip(8);
        for (int i = 0; i < commandCount; i++)
        {
            ReadCommand(reader);
        }
    }

    /// <summary>
    /// The command's length counts its 12-byte header, so every type, known or not, ends there.
    /// </summary>
    private void ReadCommand(PhotonReader reader)
    {
        int start = reader.Position;
        byte type = reader.ReadByte();
        reader.Skip(3);
        int end = start + reader.ReadInt32();
        reader.Skip(4);
        switch (type)
        {
            case ReliableCommand:
                HandleMessage(reader.ReadBytes(end - reader.Position));
                break;
            case UnreliableCommand:
                reader.Skip(4);
                HandleMessage(reader.ReadBytes(end - reader.Position));
                break;
            case FragmentCommand:
                ReadFragment(reader, end);
                break;
        }
        reader.Position = end;
    }

    /// <summary>
    /// Copies the fragment to its offset and handles the message once totalLength bytes of
    /// distinct fragments have arrived; a fragment seen twice is counted once.
    /// </summary>
    private void ReadFragment(PhotonReader reader, int end)
    {
        int startSequence = reader.ReadInt32();
        reader.Skip(4);
        int fragmentNumber = reader.ReadInt32();
        int totalLength = reader.ReadInt32();
        int fragmentOffset = reader.ReadInt32();
        byte[] data = reader.ReadBytes(end - reader.Position);

        byte[]? whole = null;
        lock (fragmentLock)
        {
            if (!fragments.TryGetValue(startSequence, out var message))
            {
                message = new FragmentedMessage(new byte[totalLength]);
                fragments[startSequence] = message;
            }
            if (message.FragmentNumbers.Add(fragmentNumber))
            {
                Array.Copy(data, 0, message.Data, fragmentOffset, data.Length);
                message.Received += data.Length;
            }
            if (message.Received >= message.Data.Length)
            {
                fragments.Remove(startSequence);
                whole = message.Data;
            }
        }
        if (whole != null) HandleMessage(whole);
    }

    /// <summary>
    /// Only operation responses are read; an encrypted one has bit 0x80 in its type and so is
    /// skipped with the other types. Photon's own operation code byte is not the game's code.
    /// </summary>
    private void HandleMessage(byte[] message)
    {
        var reader = new PhotonReader(message);
        if (reader.ReadByte() != MessageSignal || reader.ReadByte() != OperationResponse) return;
        reader.Skip(3);
        reader.ReadValue();
        var parameters = reader.ReadParameters();
        if (parameters.TryGetValue(GameOperationCodeKey, out var code) && code != null
            && responseHandlers.TryGetValue(Convert.ToInt32(code), out var handler))
        {
            handler(parameters);
        }
    }

    private sealed class FragmentedMessage
    {
        public FragmentedMessage(byte[] data) => Data = data;
        public byte[] Data { get; }
        public HashSet<int> FragmentNumbers { get; } = new();
        public int Received { get; set; }
    }
}
