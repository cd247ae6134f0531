/*
 * Loops an embedded MP3 in memory, decoding it with NLayer, and shapes its loudness sample by
 * sample. Render is the single sample source: WaveOutEvent pulls it on Windows, an AudioQueue
 * callback pulls it on macOS, and on Linux a thread pushes its output into a command-line player.
 * Inside the gate lock, Render reopens the track when it ends and multiplies each frame by a
 * smoothed volume, a duck-driven fade and a fade near the loop edges. Volume and mute are saved to
 * audio.json and loaded by Start before playback begins. Dispose sets the disposed flag and stops
 * whichever output was created, ignoring errors.
 */
using System.Runtime.InteropServices;
using System.Text.Json;
using Avalonia.Platform;
using NAudio.Wave;
using NLayer;

namespace AldeNia.Launcher;

/// <summary>Looping launcher BGM, held in memory and played natively.</summary>
internal sealed class LauncherMusic : IDisposable
{
    /// <summary>Default volume of the launcher music at start up.</summary>
    private const float DefaultVolume = 0.01f;

    private const string TrackUri = "avares://AldeNiaLauncher/Assets/Music/StarfallAscension.mp3";
    private const float StartFadeSeconds = 3f;
    private const float LoopFadeSeconds = 3f;
    private const float DuckFadeSeconds = 2.5f;

    /// <summary>
    /// Serialises Render across output threads, because OpenTrack replaces the decoder mid-read.
    /// </summary>
    private readonly object gate = new();
    private MpegFile? mpeg;
    /// <summary>
    /// Kept so that OpenTrack can build a fresh decoder each time the loop restarts.
    /// </summary>
    private byte[]? trackBytes;
    private int sampleRate = 44100;
    private int channels = 2;
    /// <summary>
    /// Counted in frames (one sample per channel), like positionSamples, which resets to 0 at each
    /// loop start.
    /// </summary>
    private long totalSamples;
    private long positionSamples;
    /// <summary>
    /// Actual gain, which eases toward Volume (or 0 when muted) so that changes never click.
    /// </summary>
    private float level;
    /// <summary>
    /// Fade state from 0 to 1: it rises while not ducked and falls while ducked.
    /// </summary>
    private float presence;
    private volatile bool disposed;
    private IWavePlayer? waveOut;
    private System.Diagnostics.Process? linuxPlayer;
    private Thread? linuxThread;
    private IDisposable? macQueue;

    /// <summary>Output volume, 0..1.</summary>
    public float Volume { get; private set; } = DefaultVolume;

    /// <summary>Whether playback is muted.</summary>
    public bool Muted { get; private set; }

    /// <summary>While set, the music fades out.</summary>
    public bool Ducked { get; set; }

    public void Start()
    {
        LoadSettings();
        try
        {
            using Stream asset = AssetLoader.Open(new Uri(TrackUri));
            using MemoryStream buffer = new();
            asset.CopyTo(buffer);
            trackBytes = buffer.ToArray();
            // Must run before any output is built, since the output formats read sampleRate and
            // channels from the opened track.
            OpenTrack();
        }
        catch (Exception)
        {
            // If the asset cannot be loaded or decoded, no output is created and the launcher runs
            // silently.
            return;
        }

        // Audio failure must not stop the launcher from opening.
        try
        {
            if (OperatingSystem.IsWindows())
            {
                SampleProvider source = new(this);
                WaveOutEvent waveOut = new() { DesiredLatency = 200 };
                waveOut.Init(source);
                waveOut.Play();
                this.waveOut = waveOut;
            }
            else if (OperatingSystem.IsMacOS())
            {
                macQueue = new MacAudioQueue(this);
            }
            else
            {
                StartLinuxOutput();
            }
        }
        catch (Exception)
        {
        }
    }

    public void SetVolume(float value)
    {
        // For example, 1.5 is stored as 1. Render picks up the new value gradually through level.
        Volume = Math.Clamp(value, 0f, 1f);
        SaveSettings();
    }

    public void SetMuted(bool value)
    {
        Muted = value;
        SaveSettings();
    }

    public void Dispose()
    {
        disposed = true;
        try
        {
            macQueue?.Dispose();
        }
        catch (Exception)
        {
        }

        try
        {
            waveOut?.Stop();
            waveOut?.Dispose();
        }
        catch (Exception)
        {
        }

        try
        {
            if (linuxPlayer is { HasExited: false })
            {
                linuxPlayer.Kill();
            }
        }
        catch (Exception)
        {
        }
    }

    private void OpenTrack()
    {
        mpeg?.Dispose();
        mpeg = new MpegFile(new MemoryStream(trackBytes!, writable: false));
        sampleRate = mpeg.SampleRate;
        channels = mpeg.Channels;
        // Length is treated as a byte count of float samples, so dividing by channels × 4 gives
        // frames: 4,233,600 bytes in stereo is 529,200 frames, or 12 s at 44100 Hz. Max(1, …)
        // guards against a zero channel count.
        totalSamples = mpeg.Length / Math.Max(1, channels * sizeof(float));
        positionSamples = 0;
    }

    /// <summary>Renders interleaved float samples into an output buffer, fading in and out at the loop edges.</summary>
    private void Render(float[] buffer, int offset, int count)
    {
        lock (gate)
        {
            if (mpeg is null)
            {
                // Silence when no track is open.
                Array.Clear(buffer, offset, count);
                return;
            }

            int filled = 0;
            while (filled < count)
            {
                // At end of stream the track is reopened and the rest of the buffer is filled from
                // the start, so the loop seam can fall inside one buffer.
                int read = mpeg.ReadSamples(buffer, offset + filled, count - filled);
                if (read <= 0)
                {
                    OpenTrack();
                    continue;
                }

                filled += read;
            }

            float targetVolume = Muted ? 0f : Volume;
            float sampleStep = 1f / sampleRate;
            // Gain is computed once per frame and applied to every channel of that frame.
            for (int index = 0; index < count; index += channels)
            {
                // Each frame moves presence by 1/(rate × seconds), so ducking takes it from 1 to 0
                // in 2.5 s, and starting from 0 fades the music in over 3 s.
                presence = Ducked
                    ? Math.Max(0f, presence - sampleStep / DuckFadeSeconds)
                    : Math.Min(1f, presence + sampleStep / StartFadeSeconds);
                // One-pole smoothing: each frame closes 0.05% of the gap, a time constant of 2000
                // frames, about 45 ms at 44100 Hz.
                level += (targetVolume - level) * 0.0005f;

                float sincePlayed = (float)positionSamples / sampleRate;
                float untilEnds = (float)(totalSamples - positionSamples) / sampleRate;
                // Reaches 1 only when the frame is at least 3 s from both loop ends; 1.5 s after a
                // restart it is 0.5.
                float edge = Math.Clamp(Math.Min(sincePlayed, untilEnds) / LoopFadeSeconds, 0f, 1f);
                // Smoothstep curve on presence: 0.5 maps to 0.5 and 0.25 maps to 0.15625.
                float envelope = presence * presence * (3f - 2f * presence);
                float gain = level * envelope * edge;

                // The index + channel < count check stops a partial frame at the buffer end from
                // writing past count.
                for (int channel = 0; channel < channels && index + channel < count; channel++)
                {
                    buffer[offset + index + channel] *= gain;
                }

                positionSamples++;
            }
        }
    }

    /// <summary>Plays through a PCM command-line player (PulseAudio, PipeWire or ALSA).</summary>
    private void StartLinuxOutput()
    {
        // Tried in order. Process.Start throws when an executable is absent, which moves the loop
        // on to the next candidate.
        foreach ((string executable, string arguments) in new[]
        {
            ("pacat", $"--playback --raw --format=s16le --rate={sampleRate} --channels={channels}"),
            ("pw-cat", $"--playback --format=s16 --rate={sampleRate} --channels={channels} -"),
            ("aplay", $"-q -f S16_LE -r {sampleRate} -c {channels}"),
        })
        {
            try
            {
                linuxPlayer = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(executable, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                });
                if (linuxPlayer is not null)
                    break;
            }
            catch (Exception)
            {
                linuxPlayer = null;
            }
        }

        if (linuxPlayer is null)
        {
            return;
        }

        System.Diagnostics.Process player = linuxPlayer;
        linuxThread = new Thread(() =>
        {
            // One tenth of a second per chunk: 44100 / 10 × 2 = 8820 floats, or 17,640 bytes.
            float[] floats = new float[sampleRate / 10 * channels];
            byte[] bytes = new byte[floats.Length * 2];
            Stream stream = player.StandardInput.BaseStream;
            try
            {
                while (!disposed && !player.HasExited)
                {
                    Render(floats, 0, floats.Length);
                    for (int index = 0; index < floats.Length; index++)
                    {
                        // Clamps to [-1, 1] and scales to 16-bit, then writes the low byte first
                        // to match the little-endian format requested from the player.
                        short sample = (short)(Math.Clamp(floats[index], -1f, 1f) * short.MaxValue);
                        bytes[2 * index] = (byte)sample;
                        bytes[2 * index + 1] = (byte)(sample >> 8);
                    }
                    // The write blocks while the pipe is full, which paces rendering to the
                    // player's playback speed.
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
            }
        })
        {
            // A background thread does not keep the process alive after the launcher exits.
            IsBackground = true,
            Name = "LauncherMusic",
        };
        linuxThread.Start();
    }

    private void LoadSettings()
    {
        try
        {
            // A missing or unreadable file keeps the default volume of 0.01 and unmuted playback.
            if (File.Exists(SettingsPath))
            {
                AudioSettings? saved = JsonSerializer.Deserialize<AudioSettings>(File.ReadAllText(SettingsPath));
                if (saved is not null)
                {
                    Volume = Math.Clamp(saved.Volume, 0f, 1f);
                    Muted = saved.Muted;
                }
            }
        }
        catch (Exception)
        {
        }
        // Start from silence and fade in.
        level = 0f;
    }

    private void SaveSettings()
    {
        try
        {
            Directory.CreateDirectory(LauncherPaths.DataRoot);
            File.WriteAllText(SettingsPath, JsonSerializer.Serialize(new AudioSettings(Volume, Muted)));
        }
        catch (Exception)
        {
        }
    }

    private static string SettingsPath => Path.Combine(LauncherPaths.DataRoot, "audio.json");

    private sealed class SampleProvider(LauncherMusic music) : ISampleProvider
    {
        /// <summary>
        /// The format is fixed from the track opened in Start.
        /// </summary>
        public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(music.sampleRate, music.channels);

        public int Read(float[] buffer, int offset, int count)
        {
            music.Render(buffer, offset, count);
            // Always reports a full buffer, so NAudio never sees an end of stream.
            return count;
        }
    }

    /// <summary>Plays through the macOS CoreAudio AudioQueue output service.</summary>
    [System.Runtime.Versioning.SupportedOSPlatform("macos")]
    private sealed class MacAudioQueue : IDisposable
    {
        private const string AudioToolbox = "/System/Library/Frameworks/AudioToolbox.framework/AudioToolbox";
        private const uint LinearPcm = 0x6C70636D;
        private const uint FloatPacked = 9;
        private const int BufferCount = 3;
        /// <summary>
        /// Byte offsets of the data pointer and the data byte size inside the native buffer
        /// structure that OnBufferPlayed reads and writes.
        /// </summary>
        private const int AudioDataOffset = 8;
        private const int AudioDataByteSizeOffset = 16;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OutputCallback(IntPtr userData, IntPtr queue, IntPtr buffer);

        private readonly LauncherMusic music;
        /// <summary>
        /// Held in a field so the delegate stays alive while native code holds its pointer.
        /// </summary>
        private readonly OutputCallback callback;
        private readonly float[] samples;
        private IntPtr queue;
        private volatile bool closed;

        public MacAudioQueue(LauncherMusic music)
        {
            this.music = music;
            callback = OnBufferPlayed;
            samples = new float[music.sampleRate / 10 * music.channels];
            AudioStreamBasicDescription format = new()
            {
                SampleRate = music.sampleRate,
                FormatId = LinearPcm,
                FormatFlags = FloatPacked,
                BytesPerPacket = (uint)(sizeof(float) * music.channels),
                FramesPerPacket = 1,
                BytesPerFrame = (uint)(sizeof(float) * music.channels),
                ChannelsPerFrame = (uint)music.channels,
                BitsPerChannel = sizeof(float) * 8,
            };
            // Null run-loop arguments let AudioQueue invoke the callback on its own internal
            // thread.
            Check(AudioQueueNewOutput(ref format, callback, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, out queue));
            for (int index = 0; index < BufferCount; index++)
            {
                Check(AudioQueueAllocateBuffer(queue, (uint)(samples.Length * sizeof(float)), out IntPtr buffer));
                // Fills and enqueues each of the three buffers before the queue starts, so about
                // 300 ms is queued from the outset.
                OnBufferPlayed(IntPtr.Zero, queue, buffer);
            }
            Check(AudioQueueStart(queue, IntPtr.Zero));
        }

        private void OnBufferPlayed(IntPtr userData, IntPtr playedQueue, IntPtr buffer)
        {
            // Once closed, buffers are no longer refilled or re-enqueued.
            if (closed)
                return;

            try
            {
                IntPtr data = Marshal.ReadIntPtr(buffer, AudioDataOffset);
                // The single samples array is shared by every buffer, so fills are serialised.
                lock (samples)
                {
                    music.Render(samples, 0, samples.Length);
                    Marshal.Copy(samples, 0, data, samples.Length);
                }
                Marshal.WriteInt32(buffer, AudioDataByteSizeOffset, samples.Length * sizeof(float));
                // Re-enqueuing the buffer keeps the cycle going: each buffer that finishes playing
                // triggers this callback again.
                AudioQueueEnqueueBuffer(playedQueue, buffer, 0, IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        private static void Check(int status)
        {
            if (status != 0)
            {
                throw new InvalidOperationException("AudioQueue error " + status);
            }
        }

        public void Dispose()
        {
            closed = true;
            if (queue != IntPtr.Zero)
            {
                // immediate: 1 stops playback at once rather than letting queued buffers drain.
                AudioQueueDispose(queue, immediate: 1);
                queue = IntPtr.Zero;
            }
            // Keeps the callback delegate reachable until the queue is gone.
            GC.KeepAlive(callback);
        }

        [DllImport(AudioToolbox)]
        private static extern int AudioQueueNewOutput(ref AudioStreamBasicDescription format, OutputCallback callback,
            IntPtr userData, IntPtr runLoop, IntPtr runLoopMode, uint flags, out IntPtr queue);

        [DllImport(AudioToolbox)]
        private static extern int AudioQueueAllocateBuffer(IntPtr queue, uint byteSize, out IntPtr buffer);

        [DllImport(AudioToolbox)]
        private static extern int AudioQueueEnqueueBuffer(IntPtr queue, IntPtr buffer, uint packetDescriptions, IntPtr descriptions);

        [DllImport(AudioToolbox)]
        private static extern int AudioQueueStart(IntPtr queue, IntPtr startTime);

        [DllImport(AudioToolbox)]
        private static extern int AudioQueueDispose(IntPtr queue, byte immediate);

        /// <summary>
        /// Field order matches the native audio stream description that AudioQueueNewOutput reads.
        /// </summary>
        private struct AudioStreamBasicDescription
        {
            public double SampleRate;
            public uint FormatId;
            public uint FormatFlags;
            public uint BytesPerPacket;
            public uint FramesPerPacket;
            public uint BytesPerFrame;
            public uint ChannelsPerFrame;
            public uint BitsPerChannel;
            public uint Reserved;
        }
    }

    /// <summary>
    /// Serialised to audio.json as its Volume and Muted properties.
    /// </summary>
    private sealed record AudioSettings(float Volume, bool Muted);
}
