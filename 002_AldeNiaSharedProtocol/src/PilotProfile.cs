/*
 * Wire messages for pilot profile cards and rank progress. PilotProfileAction carries a client
 * request about a target account, PilotProfile carries the card the server sends back, and
 * RankProgress carries the player's own rank span and ladder place. Each WriteTo emits fields in a
 * fixed order that its ReadFrom mirrors field by field. PilotProfile ends with a build block
 * guarded by a boolean, and RankProgress with an optional trailing position, so both readers rely
 * on the writer's flag or on the remaining length to know where to stop.
 */
namespace AldeNia.Shared.Protocol;

/// <summary>
/// Client → server: a pilot-profile action on a target account, with the flag the local player wants.
/// </summary>
public class PilotProfileAction : IWireMessage
{
    public PilotProfileActionKind Kind { get; set; }
    public long TargetAccountId { get; set; }
    public bool Flag { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write((byte)Kind);
        writer.Write(TargetAccountId);
        writer.Write(Flag);
    }

    /// <summary>
    /// Fixed 10-byte layout: a one-byte kind, an 8-byte account id and a one-byte boolean. The byte
    /// is cast to the kind enum without a range check.
    /// </summary>
    public static PilotProfileAction ReadFrom(BinaryReader reader) => new()
    {
        Kind = (PilotProfileActionKind)reader.ReadByte(),
        TargetAccountId = reader.ReadInt64(),
        Flag = reader.ReadBoolean(),
    };
}

/// <summary>
/// Server → client: a pilot's profile card, optionally followed by the ship build.
/// </summary>
public class PilotProfile : IWireMessage
{
    /// <summary>
    /// Kind is a plain byte rather than an enum, and these two constants are the values this type
    /// defines for it, with KindProfile as the default.
    /// </summary>
    public const byte KindProfile = 0;
    public const byte KindSetting = 1;

    public byte Kind { get; set; } = KindProfile;
    public bool PublicProfile { get; set; }
    public string Message { get; set; } = string.Empty;
    public long AccountId { get; set; }
    public string Nickname { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string Faction { get; set; } = string.Empty;
    public int Level { get; set; }
    public int Rank { get; set; }
    public bool IsSelf { get; set; }
    public bool IsFriend { get; set; }
    public bool Online { get; set; }
    public bool Private { get; set; }
    public int RankPoints { get; set; }
    public int RankPosition { get; set; }
    public int Honor { get; set; }
    public long JoinedUnix { get; set; }
    public long PlaytimeSeconds { get; set; }
    public string MapLabel { get; set; } = string.Empty;
    public string ClanTag { get; set; } = string.Empty;
    public string ClanName { get; set; } = string.Empty;
    public bool Premium { get; set; }
    public long NpcKills { get; set; }
    public long PlayerKills { get; set; }

    /// <summary>
    /// Whether the ship build follows on the wire. It is only written when <see cref="Build"/> is set.
    /// </summary>
    public bool HasBuild { get; set; }
    public string ShipKey { get; set; } = string.Empty;
    public string ShipName { get; set; } = string.Empty;
    public long Damage { get; set; }
    public long MaxHp { get; set; }
    public long MaxShield { get; set; }
    public long Speed { get; set; }
    public bool HasPet { get; set; }
    public string PetName { get; set; } = string.Empty;
    public int PetLevel { get; set; }
    public long PetDamage { get; set; }
    public long PetMaxHp { get; set; }
    public long PetMaxShield { get; set; }
    public EquipmentData? Build { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Kind);
        writer.Write(PublicProfile);
        // String fields fall back to empty because BinaryWriter.Write(string) throws on null. Each
        // string goes out length-prefixed in UTF-8, which ReadString reads back.
        writer.Write(Message ?? string.Empty);
        writer.Write(AccountId);
        writer.Write(Nickname ?? string.Empty);
        writer.Write(Country ?? string.Empty);
        writer.Write(Faction ?? string.Empty);
        writer.Write(Level);
        writer.Write(Rank);
        writer.Write(IsSelf);
        writer.Write(IsFriend);
        writer.Write(Online);
        writer.Write(Private);
        writer.Write(RankPoints);
        writer.Write(RankPosition);
        writer.Write(Honor);
        writer.Write(JoinedUnix);
        writer.Write(PlaytimeSeconds);
        writer.Write(MapLabel ?? string.Empty);
        writer.Write(ClanTag ?? string.Empty);
        writer.Write(ClanName ?? string.Empty);
        writer.Write(Premium);
        writer.Write(NpcKills);
        writer.Write(PlayerKills);
        // The flag on the wire is the conjunction, so setting HasBuild without a Build writes
        // false and omits the whole block. The reader then gets HasBuild false and leaves every
        // build field at its default.
        writer.Write(HasBuild && Build != null);
        if (HasBuild && Build != null)
        {
            writer.Write(ShipKey ?? string.Empty);
            writer.Write(ShipName ?? string.Empty);
            writer.Write(Damage);
            writer.Write(MaxHp);
            writer.Write(MaxShield);
            writer.Write(Speed);
            // Pet fields are written whether or not HasPet is true. This keeps the block a fixed
            // shape, so the reader needs no second flag.
            writer.Write(HasPet);
            writer.Write(PetName ?? string.Empty);
            writer.Write(PetLevel);
            writer.Write(PetDamage);
            writer.Write(PetMaxHp);
            writer.Write(PetMaxShield);
            // The equipment data comes last, after the ship and pet stats, which matches the point
            // where ReadFrom calls EquipmentData.ReadFrom.
            Build.WriteTo(writer);
        }
    }

    public static PilotProfile ReadFrom(BinaryReader reader)
    {
        var m = new PilotProfile
        {
            Kind = reader.ReadByte(),
            PublicProfile = reader.ReadBoolean(),
            Message = reader.ReadString(),
            AccountId = reader.ReadInt64(),
            Nickname = reader.ReadString(), Country = reader.ReadString(), Faction = reader.ReadString(),
            Level = reader.ReadInt32(), Rank = reader.ReadInt32(),
            IsSelf = reader.ReadBoolean(), IsFriend = reader.ReadBoolean(), Online = reader.ReadBoolean(),
            Private = reader.ReadBoolean(),
            RankPoints = reader.ReadInt32(), RankPosition = reader.ReadInt32(),
            Honor = reader.ReadInt32(),
            JoinedUnix = reader.ReadInt64(), PlaytimeSeconds = reader.ReadInt64(),
            MapLabel = reader.ReadString(), ClanTag = reader.ReadString(), ClanName = reader.ReadString(),
            Premium = reader.ReadBoolean(), NpcKills = reader.ReadInt64(), PlayerKills = reader.ReadInt64(),
            HasBuild = reader.ReadBoolean(),
        };
        // Reads the build block only when the writer flagged it, in exactly the order WriteTo
        // emitted it. Reading it unconditionally would run past the end of a payload that has no
        // build.
        if (m.HasBuild)
        {
            m.ShipKey = reader.ReadString();
            m.ShipName = reader.ReadString();
            m.Damage = reader.ReadInt64();
            m.MaxHp = reader.ReadInt64();
            m.MaxShield = reader.ReadInt64();
            m.Speed = reader.ReadInt64();
            m.HasPet = reader.ReadBoolean();
            m.PetName = reader.ReadString();
            m.PetLevel = reader.ReadInt32();
            m.PetDamage = reader.ReadInt64();
            m.PetMaxHp = reader.ReadInt64();
            m.PetMaxShield = reader.ReadInt64();
            m.Build = EquipmentData.ReadFrom(reader);
        }
        return m;
    }
}

/// <summary>
/// Own rank points and ladder position. The from/next numbers bound the current rank's span for
/// the progress bar.
/// </summary>
public class RankProgress : IWireMessage
{
    public int RankPoints { get; set; }
    /// <summary>Points at which the current rank starts.</summary>
    public int FromPoints { get; set; }
    /// <summary>Points at which the next rank starts.</summary>
    public int NextPoints { get; set; }
    /// <summary>Position on the global ladder.</summary>
    public int Position { get; set; }

    /// <summary>
    /// Four Int32 values, 16 bytes in all, with Position last so that it can be left off.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(RankPoints);
        writer.Write(FromPoints);
        writer.Write(NextPoints);
        writer.Write(Position);
    }

    public static RankProgress ReadFrom(BinaryReader reader)
    {
        var m = new RankProgress
        {
            RankPoints = reader.ReadInt32(),
            FromPoints = reader.ReadInt32(),
            NextPoints = reader.ReadInt32(),
        };
        // Position is read only from a seekable stream that still has bytes after the first three
        // values; a 12-byte payload leaves it at 0.
        if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            m.Position = reader.ReadInt32();
        return m;
    }
}
