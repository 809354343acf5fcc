/*
 * Stand-in for the Albion.Network library, which no registry here serves: reads Photon's
 * big-endian numbers and typed values from a byte array. Every read checks the array's bounds, so
 * a cut payload throws.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Albion.Network;

internal sealed class PhotonReader
{
    private readonly byte[] data;

    public PhotonReader(byte[] data) => this.data = data;

    public int Position { get; set; }

    public void Skip(int count) => Take(count);

    public byte ReadByte() => Take(1)[0];

    public short ReadInt16() => BinaryPrimitives.ReadInt16BigEndian(Take(2));

    public int ReadInt32() => BinaryPrimitives.ReadInt32BigEndian(Take(4));

    public byte[] ReadBytes(int count) => Take(count).ToArray();

    /// <summary>
    /// Reads a key byte and a typed value for each of an i16 count of parameters.
    /// </summary>
    public Dictionary<byte, object?> ReadParameters()
    {
        var parameters = new Dictionary<byte, object?>();
        int count = ReadInt16();
        for (int i = 0; i < count; i++)
        {
            byte key = ReadByte();
            parameters[key] = ReadValue();
        }
        return parameters;
    }

    /// <summary>
    /// Reads a type code and the value that follows it.
    /// </summary>
    public object? ReadValue() => ReadValue(ReadByte());

    /// <summary>
    /// Reads a bare value of the given type code; an unknown code throws.
    /// </summary>
    public object? ReadValue(byte type) => type switch
    {
        42 => null,
        98 => ReadByte(),
        111 => ReadByte() != 0,
        107 => ReadInt16(),
        105 => ReadInt32(),
        108 => BinaryPrimitives.ReadInt64BigEndian(Take(8)),
        102 => BinaryPrimitives.ReadSingleBigEndian(Take(4)),
        100 => BinaryPrimitives.ReadDoubleBigEndian(Take(8)),
        115 => ReadString(),
        120 => ReadBytes(ReadInt32()),
        97 => ReadArray(ReadInt16(), ReadString),
        110 => ReadArray(ReadInt32(), ReadInt32),
        121 => ReadTypedArray(),
        122 => ReadArray<object?>(ReadInt16(), ReadValue),
        104 => ReadDictionary(0, 0),
        68 => ReadDictionary(ReadByte(), ReadByte()),
        _ => throw new InvalidDataException($"Unknown Photon type code {type}"),
    };

    private string ReadString() => Encoding.UTF8.GetString(Take(BinaryPrimitives.ReadUInt16BigEndian(Take(2))));

    private T[] ReadArray<T>(int count, Func<T> read)
    {
        var items = new T[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = read();
        }
        return items;
    }

    /// <summary>
    /// An i16 count and one element type code, then the elements without their own codes.
    /// </summary>
    private object?[] ReadTypedArray()
    {
        int count = ReadInt16();
        byte elementType = ReadByte();
        return ReadArray(count, () => ReadValue(elementType));
    }

    /// <summary>
    /// Reads an i16 count of key and value pairs. A hashtable gives no types, and in a dictionary
    /// a key or value type of 0 or 42, so each entry carries its own type code for that part.
    /// </summary>
    private Dictionary<object, object?> ReadDictionary(byte keyType, byte valueType)
    {
        var table = new Dictionary<object, object?>();
        int count = ReadInt16();
        for (int i = 0; i < count; i++)
        {
            var key = (keyType == 0 || keyType == 42 ? ReadValue() : ReadValue(keyType))!;
            table[key] = valueType == 0 || valueType == 42 ? ReadValue() : ReadValue(valueType);
        }
        return table;
    }

    private ReadOnlySpan<byte> Take(int count)
    {
        var span = data.AsSpan(Position, count);
        Position += count;
        return span;
    }
}
