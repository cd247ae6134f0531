/*
 * Defines small world-server messages: the handshake, chat access, pet naming, update and notice
 * broadcasts, ship build replies and refused equipment changes. Each type pairs a WriteTo with a
 * static ReadFrom that reads fields in the order they were written. Only ServerHello accepts a
 * shortened payload; it reads the server name and the maintenance pair only when bytes remain.
 */
using System;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    public class ServerHello : IWireMessage
    {
        public string RequiredVersion { get; set; } = string.Empty;
        public string ServerName { get; set; } = string.Empty;
        public bool Maintenance { get; set; }
        public long MaintenanceEndUnixSeconds { get; set; }

        /// <summary>
        /// RequiredVersion is the only field ReadFrom always expects; the rest form two optional
        /// tails.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(RequiredVersion);
            writer.Write(ServerName);
            writer.Write(Maintenance);
            writer.Write(MaintenanceEndUnixSeconds);
        }

        public static ServerHello ReadFrom(BinaryReader reader)
        {
            ServerHello message = new ServerHello();
            message.RequiredVersion = reader.ReadString();
            // The tail checks treat the end of the stream as the end of the message. A payload
            // holding only the version leaves ServerName empty and Maintenance false.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                message.ServerName = reader.ReadString();
            }
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // The flag and the end time form one block: once it starts, both the bool and the
                // eight-byte long are read.
                message.Maintenance = reader.ReadBoolean();
                message.MaintenanceEndUnixSeconds = reader.ReadInt64();
            }
            return message;
        }
    }

    public class ChatTicket : IWireMessage
    {
        public string Host { get; set; } = string.Empty;
        public int Port { get; set; }
        public string HostName { get; set; } = string.Empty;
        public string Ticket { get; set; } = string.Empty;

        /// <summary>
        /// Two strings, a four-byte port, then two more strings, read back in this order. No field
        /// is optional.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Host);
            writer.Write(Port);
            writer.Write(HostName);
            writer.Write(Ticket);
        }

        public static ChatTicket ReadFrom(BinaryReader reader)
        {
            return new ChatTicket
            {
                Host = reader.ReadString(),
                Port = reader.ReadInt32(),
                HostName = reader.ReadString(),
                Ticket = reader.ReadString()
            };
        }
    }

    public class PetNameRequired : IWireMessage
    {
        /// <summary>
        /// The message type alone carries the meaning. The payload is empty and ReadFrom consumes
        /// nothing.
        /// </summary>
        public void WriteTo(BinaryWriter writer) { }

        public static PetNameRequired ReadFrom(BinaryReader reader)
        {
            return new PetNameRequired();
        }
    }

    public class PetNameResult : IWireMessage
    {
        public bool Success { get; set; }
        public string Name { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Name and ErrorMessage are always written, so each must be non-null even when it is
        /// unused.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Success);
            writer.Write(Name);
            writer.Write(ErrorMessage);
        }

        public static PetNameResult ReadFrom(BinaryReader reader)
        {
            return new PetNameResult
            {
                Success = reader.ReadBoolean(),
                Name = reader.ReadString(),
                ErrorMessage = reader.ReadString()
            };
        }
    }

    public class UpdateReleased : IWireMessage
    {
        public string Version { get; set; } = string.Empty;
        public int Seconds { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // A length-prefixed version string followed by a four-byte second count.
            writer.Write(Version);
            writer.Write(Seconds);
        }

        public static UpdateReleased ReadFrom(BinaryReader reader)
        {
            return new UpdateReleased
            {
                Version = reader.ReadString(),
                Seconds = reader.ReadInt32()
            };
        }
    }

    public class ServerNotice : IWireMessage
    {
        public string Text { get; set; } = string.Empty;
        public byte Color { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Color goes before Text on the wire, the reverse of the declaration order; ReadFrom
            // matches it.
            writer.Write(Color);
            writer.Write(Text);
        }

        public static ServerNotice ReadFrom(BinaryReader reader)
        {
            return new ServerNotice
            {
                Color = reader.ReadByte(),
                Text = reader.ReadString()
            };
        }
    }

    public class ShipBuildResult : IWireMessage
    {
        public byte Action { get; set; }
        public byte Slot { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; } = string.Empty;
        public byte SavedMask { get; set; }
        public byte ActiveSlot { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Message is written last, after the two mask bytes, so a fixed five-byte part comes
            // before the length-prefixed string.
            writer.Write(Action);
            writer.Write(Slot);
            writer.Write(Success);
            writer.Write(SavedMask);
            writer.Write(ActiveSlot);
            writer.Write(Message);
        }

        public static ShipBuildResult ReadFrom(BinaryReader reader)
        {
            return new ShipBuildResult
            {
                Action = reader.ReadByte(),
                Slot = reader.ReadByte(),
                Success = reader.ReadBoolean(),
                SavedMask = reader.ReadByte(),
                ActiveSlot = reader.ReadByte(),
                Message = reader.ReadString()
            };
        }
    }

    public class EquipmentChangeRefused : IWireMessage
    {
        public string Text { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // The whole payload is one length-prefixed string, which must be non-null.
            writer.Write(Text);
        }

        public static EquipmentChangeRefused ReadFrom(BinaryReader reader)
        {
            return new EquipmentChangeRefused
            {
                Text = reader.ReadString()
            };
        }
    }

    public class Announcement : IWireMessage
    {
        public string Text { get; set; } = string.Empty;
        public byte Color { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Same layout as ServerNotice: the color byte first, then the text.
            writer.Write(Color);
            writer.Write(Text);
        }

        public static Announcement ReadFrom(BinaryReader reader)
        {
            return new Announcement
            {
                Color = reader.ReadByte(),
                Text = reader.ReadString()
            };
        }
    }
}
