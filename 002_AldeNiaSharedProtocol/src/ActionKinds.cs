namespace AldeNia.Shared.Protocol;

// Each kind travels as one byte. Only the members that the messages' comments name are listed.

/// <summary>Nickname, pet-name or faction change (AccountAction, AccountActionResult).</summary>
public enum AccountActionKind : byte
{
    None = 0,
    ChangeNickname = 1,
    ChangePetName = 2,
    ChangeFaction = 3
}

/// <summary>Send, open, read, delete, reply or report (MessageAction, MessagesData).</summary>
public enum MessageActionKind : byte
{
    None = 0,
    Send = 1,
    Open = 2,
    Read = 3,
    Delete = 4,
    Reply = 5,
    Report = 6
}

/// <summary>Add, remove, accept or decline a friend (FriendAction).</summary>
public enum FriendActionKind : byte
{
    None = 0,
    Add = 1,
    Remove = 2,
    Accept = 3,
    Decline = 4
}

public enum PilotProfileActionKind : byte
{
    None = 0
}

public enum MissionState : byte
{
    None = 0
}

public enum MissionCategory : byte
{
    None = 0
}

/// <summary>What an objective counts; kill objectives name an NPC kind.</summary>
public enum MissionObjectiveType : byte
{
    None = 0,
    Kill = 1
}

public enum MissionActionKind : byte
{
    None = 0
}

public enum GroupActionKind : byte
{
    None = 0
}

public enum EquipZoneKind : byte
{
    None = 0
}
