using System.Buffers.Binary;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// TCP framing: every frame on the wire is [4-byte big-endian payload length][1-byte opcode][payload].
/// TCP is a byte stream, so a single logical message can arrive split across several reads or
/// several messages in one read — this re-assembles them into whole frames.
/// </summary>
public static class PacketFramer
{
    public const int MaxPayloadSize = 1_000_000; // ~1 MB, generous upper bound for one message.

    /// <summary>Writes a single frame: header first, then payload.</summary>
    public static async Task WriteFrameAsync(Stream stream, byte opcode, byte[] payload, CancellationToken ct = default)
    {
        var header = new byte[5];
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0, 4), payload.Length);
        header[4] = opcode;
        await stream.WriteAsync(header, 0, header.Length, ct).ConfigureAwait(false);
        if (payload.Length > 0)
            await stream.WriteAsync(payload, 0, payload.Length, ct).ConfigureAwait(false);
        await stream.FlushAsync(ct).ConfigureAwait(false);
    }

    /// <summary>Reads exactly one frame, blocking (via awaits) until a complete one has arrived.</summary>
    public static async Task<(byte Opcode, byte[] Payload)> ReadFrameAsync(Stream stream, CancellationToken ct = default,
        int maxPayloadSize = MaxPayloadSize)
    {
        var header = new byte[5];
        await ReadExactAsync(stream, header, 5, ct).ConfigureAwait(false);
        int length = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(0, 4));
        byte opcode = header[4];
        if (length < 0 || length > maxPayloadSize)
            throw new InvalidDataException($"Frame length {length} out of bounds (max {maxPayloadSize}).");
        var payload = length == 0 ? Array.Empty<byte>() : new byte[length];
        if (length > 0) await ReadExactAsync(stream, payload, length, ct).ConfigureAwait(false);
        return (opcode, payload);
    }

    /// <summary>Reads exactly <paramref name="count"/> bytes from the stream, retrying until it has them all.</summary>
    private static async Task ReadExactAsync(Stream stream, byte[] buffer, int count, CancellationToken ct)
    {
        int offset = 0;
        while (offset < count)
        {
            int read = await stream.ReadAsync(buffer, offset, count - offset, ct).ConfigureAwait(false);
            if (read == 0) throw new IOException("Connection closed while reading a frame.");
            offset += read;
        }
    }
}
