/*
 * Builds the Photon UDP payloads that the sniffer tests send: operation responses with byte,
 * short, string and string[] parameters, each as a reliable command in a packet of its own.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace DravoMex.Tests;

internal static class PhotonEncoder
{
    /// <summary>
    /// One packet with one reliable command carrying an operation response: signal 0xF3, type 3,
    /// Photon code 1, return code 0, a null debug message, then the parameters.
    /// </summary>
    public static byte[] ResponsePacket(Dictionary<byte, object> parameters)
    {
        var message = new List<byte> { 0xF3, 3, 1, 0, 0, 42 };
        AddInt16(message, parameters.Count);
        foreach (var (key, value) in parameters)
        {
            message.Add(key);
            AddValue(message, value);
        }

        var packet = new List<byte> { 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
        packet.AddRange(new byte[] { 6, 0, 1, 0 });
        AddInt32(packet, 12 + message.Count);
        AddInt32(packet, 1);
        packet.AddRange(message);
        return packet.ToArray();
    }

    private static void AddValue(List<byte> bytes, object value)
    {
        switch (value)
        {
            case byte b:
                bytes.Add(98);
                bytes.Add(b);
                break;
            case short s:
                bytes.Add(107);
                AddInt16(bytes, s);
                break;
            case string s:
                bytes.Add(115);
                AddString(bytes, s);
                break;
            case string[] strings:
                bytes.Add(97);
                AddInt16(bytes, strings.Length);
                foreach (var s in strings) AddString(bytes, s);
                break;
            default:
                throw new ArgumentException("No encoding for " + value.GetType());
        }
    }

    private static void AddString(List<byte> bytes, string value)
    {
        var utf8 = Encoding.UTF8.GetBytes(value);
        AddInt16(bytes, utf8.Length);
        bytes.AddRange(utf8);
    }

    private static void AddInt16(List<byte> bytes, int value)
    {
        var buffer = new byte[2];
        BinaryPrimitives.WriteInt16BigEndian(buffer, (short)value);
        bytes.AddRange(buffer);
    }

    private static void AddInt32(List<byte> bytes, int value)
    {
        var buffer = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(buffer, value);
        bytes.AddRange(buffer);
    }
}
