/*
 * Checks the length-prefixed framing in PacketFramer from both ends. Each frame is a 5-byte header
 * (a big-endian 32-bit payload length, then an opcode byte) followed by the payload. The tests
 * write frames with WriteFrameAsync and read them back with ReadFrameAsync, sometimes from a
 * stream that returns one byte per read. They also cover zero-length payloads, out-of-range
 * lengths, a caller-supplied maximum, and streams that end partway through a frame.
 */
using AldeNia.Shared.Protocol;

namespace AldeNia.Shared.Tests;

public class PacketFramerTests
{
    /// <summary>A stream that hands out at most one byte per read, like a slow TCP connection.</summary>
    private sealed class TrickleStream(byte[] data) : MemoryStream(data)
    {
        /// <summary>
        /// Limiting every read to one byte means ReadFrameAsync only passes if it keeps reading
        /// until the header and payload are complete, instead of trusting a single read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct)
            => base.ReadAsync(buffer, offset, Math.Min(count, 1), ct);
        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken ct = default)
            => base.ReadAsync(buffer[..Math.Min(buffer.Length, 1)], ct);
    }

    /// <summary>
    /// Builds a raw header by hand, most significant byte first. For example, Header(10) is
    /// {0,0,0,10,7} and Header(-1) is {255,255,255,255,7}.
    /// </summary>
    private static byte[] Header(int length, byte opcode = 7)
        => new[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length, opcode };

    [Fact]
    public async Task FramesSplitIntoSingleBytesReassemble()
    {
        var wire = new MemoryStream();
        await PacketFramer.WriteFrameAsync(wire, 3, new byte[] { 1, 2, 3, 4, 5, 6 });
        await PacketFramer.WriteFrameAsync(wire, 9, new byte[] { 42 });

        // Both frames share one stream, so the second read must start exactly where the first
        // frame ended.
        var trickle = new TrickleStream(wire.ToArray());
        var (op1, payload1) = await PacketFramer.ReadFrameAsync(trickle);
        var (op2, payload2) = await PacketFramer.ReadFrameAsync(trickle);
        Assert.Equal((byte)3, op1);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, payload1);
        Assert.Equal((byte)9, op2);
        Assert.Equal(new byte[] { 42 }, payload2);
    }

    [Fact]
    public async Task ZeroLengthPayloadIsAHeaderOnly()
    {
        var wire = new MemoryStream();
        await PacketFramer.WriteFrameAsync(wire, 200, Array.Empty<byte>());
        // An empty payload produces exactly the 5 header bytes and nothing after them.
        Assert.Equal(Header(0, 200), wire.ToArray());

        // Writing leaves the position at the end, so the stream is rewound before reading.
        wire.Position = 0;
        var (opcode, payload) = await PacketFramer.ReadFrameAsync(wire);
        Assert.Equal((byte)200, opcode);
        Assert.Empty(payload);
    }

    [Theory]
    [InlineData(PacketFramer.MaxPayloadSize + 1)]
    [InlineData(-1)]
    public async Task OutOfRangeLengthIsRejected(int length)
    {
        // Sixteen bytes is far less than an oversized payload would need. Expecting
        // InvalidDataException rather than an end-of-stream IOException therefore requires the
        // length to be rejected before any payload is read.
        var wire = new MemoryStream(Header(length).Concat(new byte[16]).ToArray());
        await Assert.ThrowsAsync<InvalidDataException>(() => PacketFramer.ReadFrameAsync(wire));
    }

    [Fact]
    public async Task CustomMaximumIsRespected()
    {
        byte[] frame = Header(10).Concat(new byte[10]).ToArray();
        // The third argument is the payload limit. A 10-byte payload fails with a limit of 9 and
        // succeeds with a limit of 10, so the limit is inclusive.
        await Assert.ThrowsAsync<InvalidDataException>(() => PacketFramer.ReadFrameAsync(new MemoryStream(frame), default, 9));
        var (_, payload) = await PacketFramer.ReadFrameAsync(new MemoryStream(frame), default, 10);
        Assert.Equal(10, payload.Length);
    }

    [Theory]
    [InlineData(3)]  // inside the header
    [InlineData(8)]  // inside the payload
    public async Task EndOfStreamMidFrameThrowsIOException(int available)
    {
        // Three bytes stops inside the 5-byte header. Eight bytes leaves only 3 of the 10 payload
        // bytes.
        byte[] frame = Header(10).Concat(new byte[10]).Take(available).ToArray();
        await Assert.ThrowsAsync<IOException>(() => PacketFramer.ReadFrameAsync(new MemoryStream(frame)));
    }
}
