/*
 * Server-to-client wire messages for the launcher and game login replies, and for combat and world
 * effects: volleys, enemy removal, regeneration ticks and meteor streaks. Every WriteTo writes all
 * of its fields in a fixed order, and each ReadFrom reads them in that order. The login replies
 * and VolleyFired treat their trailing fields as optional and check the stream's remaining length
 * before reading them, so a shorter payload still reads, with defaults. Those readers use
 * BaseStream.Length, which needs a seekable stream such as a MemoryStream.
 */
namespace AldeNia.Shared.Protocol;

// -------------------- Server -> Client --------------------

/// <summary>The launcher's handshake reply: session token and a launch ticket for the game binary.</summary>
public class LauncherAuthResult : IWireMessage
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    public string SessionToken { get; set; } = string.Empty;
    public string LaunchTicket { get; set; } = string.Empty;
    public string Nickname { get; set; } = string.Empty;
    public bool DiscordNotLinked { get; set; }
    public string DiscordName { get; set; } = string.Empty;
    public string ErrorCode { get; set; } = string.Empty;

    /// <summary>
    /// Null strings are written as empty because BinaryWriter.Write(string) throws on null, so
    /// every string field is always present on the wire.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Success);
        writer.Write(ErrorMessage ?? string.Empty);
        writer.Write(SessionToken ?? string.Empty);
        writer.Write(LaunchTicket ?? string.Empty);
        writer.Write(Nickname ?? string.Empty);
        writer.Write(DiscordNotLinked);
        writer.Write(DiscordName ?? string.Empty);
        writer.Write(ErrorCode ?? string.Empty);
    }

    /// <summary>
    /// Only ErrorCode is optional here: it is read when any byte is left after DiscordName, and it
    /// is empty otherwise.
    /// </summary>
    public static LauncherAuthResult ReadFrom(BinaryReader reader) => new()
    {
        Success = reader.ReadBoolean(),
        ErrorMessage = reader.ReadString(),
        SessionToken = reader.ReadString(),
        LaunchTicket = reader.ReadString(),
        Nickname = reader.ReadString(),
        DiscordNotLinked = reader.ReadBoolean(),
        DiscordName = reader.ReadString(),
        ErrorCode = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadString() : string.Empty,
    };
}

/// <summary>Authentication result: tells the client whether login succeeded and with which session, or the error.
/// Fields after <see cref="SessionToken"/> are optional on the wire, so shorter messages from older
/// senders still read.</summary>
public class AuthResult : IWireMessage
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    public int EntityId { get; set; }
    public string SessionToken { get; set; } = string.Empty;
    public bool UpdateRequired { get; set; }
    public string LatestVersion { get; set; } = string.Empty;
    public bool DiscordNotLinked { get; set; }
    public string DiscordName { get; set; } = string.Empty;
    public bool DiscordLinked { get; set; }
    public string Language { get; set; } = string.Empty;
    public string ErrorCode { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Success);
        writer.Write(ErrorMessage);
        writer.Write(EntityId);
        writer.Write(SessionToken);
        writer.Write(UpdateRequired);
        writer.Write(LatestVersion);
        writer.Write(DiscordNotLinked);
        writer.Write(DiscordName ?? string.Empty);
        writer.Write(DiscordLinked);
        writer.Write(Language ?? string.Empty);
        writer.Write(ErrorCode ?? string.Empty);
    }

    public static AuthResult ReadFrom(BinaryReader reader)
    {
        var m = new AuthResult
        {
            Success = reader.ReadBoolean(),
            ErrorMessage = reader.ReadString(),
            EntityId = reader.ReadInt32(),
            SessionToken = reader.ReadString(),
        };
        // UpdateRequired and LatestVersion are read as a pair, as are DiscordNotLinked and
        // DiscordName. A payload that ends after SessionToken leaves every later field false or
        // empty.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            m.UpdateRequired = reader.ReadBoolean();
            m.LatestVersion = reader.ReadString();
        }

        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            m.DiscordNotLinked = reader.ReadBoolean();
            m.DiscordName = reader.ReadString();
        }

        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            m.DiscordLinked = reader.ReadBoolean();
        }

        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            m.Language = reader.ReadString();
        }

        // Each group is tested separately, so a payload may stop after any group and the remaining
        // fields keep their defaults. The writer always sends all eleven fields.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            m.ErrorCode = reader.ReadString();
        }

        return m;
    }
}

/// <summary>A volley from a shooter to a target, for the shoot animation.</summary>
public class VolleyFired : IWireMessage
{
    public int ShooterEntityId { get; set; }
    public int TargetEntityId { get; set; }
    public float Damage { get; set; }
    public bool OuterWave { get; set; }
    /// <summary>-1 = not sent.</summary>
    public int BoltIndex { get; set; } = -1;

    /// <summary>
    /// Fixed 17-byte layout: two Int32 ids, a float damage, a boolean and the Int32 bolt index. The
    /// bolt index is always written, even when it is -1.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(ShooterEntityId);
        writer.Write(TargetEntityId);
        writer.Write(Damage);
        writer.Write(OuterWave);
        writer.Write(BoltIndex);
    }

    public static VolleyFired ReadFrom(BinaryReader reader)
    {
        var m = new VolleyFired
        {
            ShooterEntityId = reader.ReadInt32(),
            TargetEntityId = reader.ReadInt32(),
            Damage = reader.ReadSingle(),
            OuterWave = reader.ReadBoolean(),
        };
        // A 13-byte payload without the bolt index keeps the -1 default.
        if (reader.BaseStream.Position < reader.BaseStream.Length) m.BoltIndex = reader.ReadInt32();
        return m;
    }
}

/// <summary>Removes an enemy (e.g. one that was destroyed) from clients.</summary>
public class EnemyDespawned : IWireMessage
{
    public int EnemyId { get; set; }

    /// <summary>
    /// The payload is just the 4-byte enemy id.
    /// </summary>
    public void WriteTo(BinaryWriter writer) => writer.Write(EnemyId);

    public static EnemyDespawned ReadFrom(BinaryReader reader) => new() { EnemyId = reader.ReadInt32() };
}

/// <summary>A regeneration tick for an entity's hull or shield.</summary>
public class RegenTick : IWireMessage
{
    public int EntityId { get; set; }
    public float Amount { get; set; }
    public bool IsShield { get; set; }

    /// <summary>
    /// 9 bytes: an Int32 entity id, a float amount and a boolean that picks shield over hull.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(EntityId);
        writer.Write(Amount);
        writer.Write(IsShield);
    }

    public static RegenTick ReadFrom(BinaryReader reader) => new()
    {
        EntityId = reader.ReadInt32(),
        Amount = reader.ReadSingle(),
        IsShield = reader.ReadBoolean(),
    };
}

/// <summary>A meteor streak from <see cref="StartX"/>/<see cref="StartY"/> to
/// <see cref="EndX"/>/<see cref="EndY"/> (world coordinates) over <see cref="DurationSeconds"/>.</summary>
public class MeteorSpawned : IWireMessage
{
    public float StartX { get; set; }
    public float StartY { get; set; }
    public float EndX { get; set; }
    public float EndY { get; set; }
    public float DurationSeconds { get; set; }

    /// <summary>
    /// Five floats, 20 bytes, in start, end, duration order.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(StartX);
        writer.Write(StartY);
        writer.Write(EndX);
        writer.Write(EndY);
        writer.Write(DurationSeconds);
    }

    /// <summary>
    /// Reads the floats in write order; a payload shorter than 20 bytes makes the reader throw at
    /// end of stream.
    /// </summary>
    public static MeteorSpawned ReadFrom(BinaryReader reader) => new()
    {
        StartX = reader.ReadSingle(),
        StartY = reader.ReadSingle(),
        EndX = reader.ReadSingle(),
        EndY = reader.ReadSingle(),
        DurationSeconds = reader.ReadSingle(),
    };
}
