namespace AldeNia.Shared.Protocol;

/// <summary>Sent S→C to populate the Pilot Profile modal and the post-cooldown
/// indicators on the controls row. Each cooldown is a Unix-seconds timestamp
/// at which the corresponding action becomes available again; 0 means
/// "available now".</summary>
public class AccountInfo : IWireMessage
{
    /// <summary>The login name. Never changes.</summary>
    public string LoginName { get; set; } = string.Empty;
    /// <summary>The display name; defaults to the login and changes with it.</summary>
    public string Nickname { get; set; } = string.Empty;
    public long NickChangeAvailableAtUnix { get; set; }
    /// <summary>Whether this account owns a pet.</summary>
    public bool HasPet { get; set; }
    /// <summary>The pet's chosen name, empty when there is none.</summary>
    public string PetName { get; set; } = string.Empty;
    public long PetNameChangeAvailableAtUnix { get; set; }
    /// <summary>Current faction name (empty when factionless).</summary>
    public string Faction { get; set; } = string.Empty;
    public long FactionChangeAvailableAtUnix { get; set; }
    /// <summary>The linked Discord username (empty when absent).</summary>
    public string DiscordName { get; set; } = string.Empty;
    /// <summary>Whether the account has a password at all (drives the profile's
    /// Set/Forgot button label).</summary>
    public bool HasPassword { get; set; } = true;
    public int NickChangesPerDay { get; set; }
    public int NickChangesLeftToday { get; set; }

    /// <summary>
    /// LoginName, Nickname, PetName and Faction are written without a null guard, so each must be
    /// non-null. BinaryWriter throws on a null string.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(LoginName);
        writer.Write(Nickname);
        writer.Write(NickChangeAvailableAtUnix);
        writer.Write(HasPet);
        writer.Write(PetName);
        writer.Write(PetNameChangeAvailableAtUnix);
        writer.Write(Faction);
        writer.Write(FactionChangeAvailableAtUnix);
        writer.Write(DiscordName ?? string.Empty);
        writer.Write(HasPassword);
        writer.Write(NickChangesPerDay);
        writer.Write(NickChangesLeftToday);
    }

    /// <summary>
    /// The fixed head runs up to the faction cooldown. The trailing groups are each read all or
    /// nothing, on the check that at least one byte remains.
    /// </summary>
    public static AccountInfo ReadFrom(System.IO.BinaryReader reader)
    {
        var info = new AccountInfo
        {
            LoginName = reader.ReadString(),
            Nickname = reader.ReadString(),
            NickChangeAvailableAtUnix = reader.ReadInt64(),
            HasPet = reader.ReadBoolean(),
            PetName = reader.ReadString(),
            PetNameChangeAvailableAtUnix = reader.ReadInt64(),
            Faction = reader.ReadString(),
            FactionChangeAvailableAtUnix = reader.ReadInt64(),
        };
        // Optional fields appended after the original fixed layout, so a packet from an
        // older server still parses.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            info.DiscordName = reader.ReadString();
            info.HasPassword = reader.ReadBoolean();
        }
        // When this group is absent, NickChangesPerDay and NickChangesLeftToday stay 0.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            info.NickChangesPerDay = reader.ReadInt32();
            info.NickChangesLeftToday = reader.ReadInt32();
        }
        return info;
    }
}
