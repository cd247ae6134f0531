/*
 * Binary layouts for the game's protocol messages, each type pairing an instance WriteTo with a
 * static ReadFrom that must read the same fields, in the same order, with the same types. Many
 * readers treat their last fields as optional. Before each such field they compare
 * BaseStream.Position with BaseStream.Length and keep the default when no bytes remain, so a
 * message that stops early still decodes. That check needs a stream that reports Length and
 * Position. An optional field can only be dropped together with every field after it, so new
 * fields belong at the end. Several writers send null strings as empty; the rest need a non-null
 * value, since BinaryWriter.Write(string) throws ArgumentNullException on null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AldeNia.Shared.Dto;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Cliente → server: nome escolhido do pet.</summary>
    public class SetPetName : IWireMessage
    {
        public string Name { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Name has no null fallback, so it must be set before WriteTo.
            writer.Write(Name);
        }

        public static SetPetName ReadFrom(BinaryReader reader)
        {
            return new SetPetName { Name = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: autenticacao (login/registro).</summary>
    public class AuthRequest : IWireMessage
    {
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool IsRegister { get; set; }
        public string SessionToken { get; set; } = string.Empty;

        /// <summary>Versão do game client (ClientBuild). 0 = build antigo que não envia o campo.</summary>
        public int ClientBuild { get; set; }

        /// <summary>Versão do client em texto.</summary>
        public string ClientVersion { get; set; } = string.Empty;

        /// <summary>Facção escolhida na criação de conta.</summary>
        public string Faction { get; set; } = string.Empty;

        /// <summary>
        /// Capabilities is a plain Int32 sent after Faction. It stays 0 when the message ends
        /// before it.
        /// </summary>
        public int Capabilities { get; set; }

        /// <summary>Plataforma/build do cliente.</summary>
        public string Platform { get; set; } = string.Empty;

        /// <summary>Sistema operacional do cliente.</summary>
        public string Os { get; set; } = string.Empty;

        /// <summary>
        /// DiscordTicket, DiscordVerifier and LaunchTicket are plain strings. When they are null on
        /// write or absent on read, they arrive as empty strings.
        /// </summary>
        public string DiscordTicket { get; set; } = string.Empty;

        /// <summary>Pede a desvinculação do Discord.</summary>
        public bool DiscordUnlink { get; set; }

        public string DiscordVerifier { get; set; } = string.Empty;

        public string LaunchTicket { get; set; } = string.Empty;
        /// <summary>Idioma escolhido na tela de login ("en"/"es").</summary>
        public string Language { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Username, Password, SessionToken, ClientVersion and Faction are written with no null
            // fallback and must be non-null. The strings from Platform on are written as empty
            // when null.
            writer.Write(Username);
            writer.Write(Password);
            writer.Write(IsRegister);
            writer.Write(SessionToken);
            // ClientBuild comes right after SessionToken as four bytes. It is the first field
            // ReadFrom treats as optional.
            writer.Write(ClientBuild);
            writer.Write(ClientVersion);
            writer.Write(Faction);
            writer.Write(Capabilities);
            writer.Write(Platform ?? string.Empty);
            writer.Write(Os ?? string.Empty);
            writer.Write(DiscordTicket ?? string.Empty);
            writer.Write(DiscordUnlink);
            writer.Write(DiscordVerifier ?? string.Empty);
            writer.Write(LaunchTicket ?? string.Empty);
            writer.Write(Language ?? string.Empty);
        }

        public static AuthRequest ReadFrom(BinaryReader reader)
        {
            // The first four fields are required, and a message shorter than them makes the reader
            // throw EndOfStreamException. Example: a message holding only Username, Password,
            // IsRegister and SessionToken ends after the last string. Every later check then
            // fails, so ClientBuild and Capabilities stay 0 and every later string stays empty.
            var r = new AuthRequest
            {
                Username = reader.ReadString(),
                Password = reader.ReadString(),
                IsRegister = reader.ReadBoolean(),
                SessionToken = reader.ReadString()
            };
            // Campos novos: builds antigos não os enviam, então cada um só é lido se ainda houver dados.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.ClientBuild = reader.ReadInt32();
            // Each check guards only its own field. A message that ends partway through a field,
            // such as two bytes of an Int32, passes the check, and the read then throws
            // EndOfStreamException.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.ClientVersion = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.Faction = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.Capabilities = reader.ReadInt32();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.Platform = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.Os = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.DiscordTicket = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.DiscordUnlink = reader.ReadBoolean();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.DiscordVerifier = reader.ReadString();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.LaunchTicket = reader.ReadString();
            // Language is read last, so any new field must be written after it in WriteTo and read
            // after it here, with its own check.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                r.Language = reader.ReadString();
            return r;
        }
    }

    /// <summary>Launcher → server: login/registro do launcher; <c>RequestLaunchTicket</c> pede um ticket
    /// para repassar ao game client.</summary>
    public class LauncherAuthRequest : IWireMessage
    {
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool IsRegister { get; set; }
        public string Faction { get; set; } = string.Empty;
        public string SessionToken { get; set; } = string.Empty;
        public string DiscordTicket { get; set; } = string.Empty;
        public string DiscordVerifier { get; set; } = string.Empty;
        public bool RequestLaunchTicket { get; set; }
        public string Os { get; set; } = string.Empty;
        /// <summary>Identificador do aparelho.</summary>
        public string DeviceId { get; set; } = string.Empty;

        public string AcceptedTerms { get; set; } = string.Empty;
        /// <summary>Idioma escolhido na tela de login do launcher ("en"/"es").</summary>
        public string Language { get; set; } = string.Empty;

        /// <summary>
        /// Every string here has a null fallback, so WriteTo does not throw on an unset string
        /// property.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Username ?? string.Empty);
            writer.Write(Password ?? string.Empty);
            writer.Write(IsRegister);
            writer.Write(Faction ?? string.Empty);
            writer.Write(SessionToken ?? string.Empty);
            writer.Write(DiscordTicket ?? string.Empty);
            writer.Write(DiscordVerifier ?? string.Empty);
            writer.Write(RequestLaunchTicket);
            writer.Write(Os ?? string.Empty);
            writer.Write(DeviceId ?? string.Empty);
            writer.Write(AcceptedTerms ?? string.Empty);
            writer.Write(Language ?? string.Empty);
        }

        public static LauncherAuthRequest ReadFrom(BinaryReader reader)
        {
            // C# runs object initializer assignments in written order, so these reads follow the
            // write order. The nine fields from Username through Os are required. DeviceId,
            // AcceptedTerms and Language each fall back to an empty string when no bytes remain.
            return new LauncherAuthRequest
            {
                Username = reader.ReadString(),
                Password = reader.ReadString(),
                IsRegister = reader.ReadBoolean(),
                Faction = reader.ReadString(),
                SessionToken = reader.ReadString(),
                DiscordTicket = reader.ReadString(),
                DiscordVerifier = reader.ReadString(),
                RequestLaunchTicket = reader.ReadBoolean(),
                Os = reader.ReadString(),
                DeviceId = reader.BaseStream.Position < reader.BaseStream.Length
                               ? reader.ReadString()
                               : string.Empty,
                AcceptedTerms = reader.BaseStream.Position < reader.BaseStream.Length
                                    ? reader.ReadString()
                                    : string.Empty,
                Language = reader.BaseStream.Position < reader.BaseStream.Length
                               ? reader.ReadString()
                               : string.Empty
            };
        }
    }

    /// <summary>Cliente → server: destino do mouse (world space).</summary>
    public class MoveIntent : IWireMessage
    {
        /// <summary>
        /// Target is written by Vector2Dto's own WriteTo, so this message's bytes are exactly that
        /// type's layout.
        /// </summary>
        public Vector2Dto Target { get; set; } = new Vector2Dto();

        public void WriteTo(BinaryWriter writer)
        {
            Target.WriteTo(writer);
        }

        public static MoveIntent ReadFrom(BinaryReader reader)
        {
            return new MoveIntent { Target = Vector2Dto.ReadFrom(reader) };
        }
    }

    /// <summary>Cliente → server: seleciona um inimigo como alvo. EnemyId 0 = desmarcar.</summary>
    public class TargetSelect : IWireMessage
    {
        public int EnemyId { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(EnemyId);
        }

        public static TargetSelect ReadFrom(BinaryReader reader)
        {
            return new TargetSelect { EnemyId = reader.ReadInt32() };
        }
    }

    /// <summary>Cliente → server: trava um inimigo como alvo. EnemyId 0 = desiste. <c>Fire</c>: trava de ataque;
    /// <c>false</c> = só trava.</summary>
    public class LockTarget : IWireMessage
    {
        public int EnemyId { get; set; }
        /// <summary>
        /// Fire follows EnemyId. When the message holds only the Int32, ReadFrom leaves Fire false,
        /// which is the lock-only case.
        /// </summary>
        public bool Fire { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(EnemyId);
            writer.Write(Fire);
        }

        public static LockTarget ReadFrom(BinaryReader reader)
        {
            var m = new LockTarget { EnemyId = reader.ReadInt32() };
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                m.Fire = reader.ReadBoolean();
            return m;
        }
    }

    /// <summary>Cliente → server: estado de disparo. <c>Firing</c>: disparando; <c>DirectionDegrees</c>: direção
    /// da mira em graus.</summary>
    public class AimFire : IWireMessage
    {
        public bool Firing { get; set; }
        /// <summary>
        /// Written as a four-byte float after the Firing flag, with no range applied. Negative
        /// values or values above 360 pass through unchanged.
        /// </summary>
        public float DirectionDegrees { get; set; }

        /// <summary>True = a nave vira para a direção da mira.</summary>
        public bool FaceAim { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Firing);
            writer.Write(DirectionDegrees);
            writer.Write(FaceAim);
        }

        public static AimFire ReadFrom(BinaryReader reader)
        {
            var m = new AimFire { Firing = reader.ReadBoolean(), DirectionDegrees = reader.ReadSingle() };
            // FaceAim is optional. A five-byte message, holding only Firing and DirectionDegrees,
            // decodes with FaceAim false.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                m.FaceAim = reader.ReadBoolean();
            return m;
        }
    }

    /// <summary>Cliente → server: comando de admin.</summary>
    public class AdminCommand : IWireMessage
    {
        public string Command { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Command has no null fallback and must be set before WriteTo.
            writer.Write(Command);
        }

        public static AdminCommand ReadFrom(BinaryReader reader)
        {
            return new AdminCommand { Command = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: liga/desliga o disparo.</summary>
    public class FireToggle : IWireMessage
    {
        public bool Firing { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Firing);
        }

        public static FireToggle ReadFrom(BinaryReader reader)
        {
            return new FireToggle { Firing = reader.ReadBoolean() };
        }
    }

    /// <summary>Cliente → server: pedido de teleporte para outro mapa.</summary>
    public class TeleportRequest : IWireMessage
    {
        public string TargetMapId { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // TargetMapId is written without a null fallback, so it must be non-null.
            writer.Write(TargetMapId);
        }

        public static TeleportRequest ReadFrom(BinaryReader reader)
        {
            return new TeleportRequest { TargetMapId = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: o cliente foi para segundo plano (ou voltou).</summary>
    public class ClientBackgroundState : IWireMessage
    {
        public bool IsBackgrounded { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(IsBackgrounded);
        }

        public static ClientBackgroundState ReadFrom(BinaryReader reader)
        {
            return new ClientBackgroundState { IsBackgrounded = reader.ReadBoolean() };
        }
    }

    /// <summary>Cliente → server: ping (sem payload).</summary>
    public class PingRequest : IWireMessage
    {
        /// <summary>
        /// The payload is empty: WriteTo writes nothing and ReadFrom reads nothing, so the message
        /// type alone carries the meaning.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
        }

        public static PingRequest ReadFrom(BinaryReader reader)
        {
            return new PingRequest();
        }
    }

    /// <summary>Cliente → server: pede o ranking (sem payload).</summary>
    public class RequestLeaderboard : IWireMessage
    {
        /// <summary>
        /// Empty payload, as with PingRequest.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
        }

        public static RequestLeaderboard ReadFrom(BinaryReader reader)
        {
            return new RequestLeaderboard();
        }
    }

    /// <summary>Cliente → server: logout (sem payload).</summary>
    public class LogoutRequest : IWireMessage
    {
        /// <summary>
        /// Empty payload; nothing is written or read.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
        }

        public static LogoutRequest ReadFrom(BinaryReader reader)
        {
            return new LogoutRequest();
        }
    }

    /// <summary>Cliente → server: pede a lista de jogadores online (sem payload).</summary>
    public class RequestOnlinePlayers : IWireMessage
    {
        /// <summary>
        /// Empty payload; nothing is written or read.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
        }

        public static RequestOnlinePlayers ReadFrom(BinaryReader reader)
        {
            return new RequestOnlinePlayers();
        }
    }

    /// <summary>Cliente → server: pede o equipamento (sem payload).</summary>
    public class RequestEquipment : IWireMessage
    {
        /// <summary>
        /// Empty payload; nothing is written or read.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
        }

        public static RequestEquipment ReadFrom(BinaryReader reader)
        {
            return new RequestEquipment();
        }
    }

    /// <summary>Cliente → server: limpa uma configuração de equipamento.</summary>
    public class ResetLoadout : IWireMessage
    {
        /// <summary>
        /// A single byte, so numbers range over 0..255. ReadFrom takes the value as sent, with no
        /// range check.
        /// </summary>
        public byte ConfigurationNumber { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ConfigurationNumber);
        }

        public static ResetLoadout ReadFrom(BinaryReader reader)
        {
            return new ResetLoadout { ConfigurationNumber = reader.ReadByte() };
        }
    }

    /// <summary>Cliente → server: ação sobre os builds de nave salvos (consultar/salvar/carregar/trocar).</summary>
    public class ShipBuildAction : IWireMessage
    {
        /// <summary>
        /// These constants are the values for Action. ReadFrom checks neither Action against them
        /// nor Slot against SlotCount, so a message with Action 7 or Slot 5 still decodes.
        /// </summary>
        public const byte Query = 0;
        public const byte Save = 1;
        public const byte Load = 2;
        public const byte Switch = 3;
        public const int SlotCount = 3;

        public byte Action { get; set; }
        public byte Slot { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Action);
            writer.Write(Slot);
        }

        public static ShipBuildAction ReadFrom(BinaryReader reader)
        {
            return new ShipBuildAction { Action = reader.ReadByte(), Slot = reader.ReadByte() };
        }
    }

    /// <summary>Cliente → server: escolhe a configuração de equipamento ativa.</summary>
    public class SetActiveConfiguration : IWireMessage
    {
        public byte ConfigurationNumber { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ConfigurationNumber);
        }

        public static SetActiveConfiguration ReadFrom(BinaryReader reader)
        {
            return new SetActiveConfiguration { ConfigurationNumber = reader.ReadByte() };
        }
    }

    /// <summary>Cliente → server: move itens do inventário para uma configuração (categoria alvo opcional).</summary>
    public class MoveEquipmentItems : IWireMessage
    {
        public byte ConfigurationNumber { get; set; }
        public List<long> InventoryItemIds { get; set; } = new List<long>();
        public string TargetCategory { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // The layout is one byte of configuration number, an Int32 count, that many Int64 ids,
            // and then the category string.
            writer.Write(ConfigurationNumber);
            writer.Write(InventoryItemIds.Count);
            foreach (var id in InventoryItemIds)
                writer.Write(id);
            writer.Write(TargetCategory ?? string.Empty);
        }

        public static MoveEquipmentItems ReadFrom(BinaryReader reader)
        {
            var m = new MoveEquipmentItems { ConfigurationNumber = reader.ReadByte() };
            // A count of zero or less skips the loop and gives an empty list. A count larger than
            // the ids actually sent makes ReadInt64 throw EndOfStreamException.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                m.InventoryItemIds.Add(reader.ReadInt64());
            // TargetCategory is optional and stays empty when the ids end the message.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                m.TargetCategory = reader.ReadString();
            return m;
        }
    }

    /// <summary>Cliente → server: pede os itens de uma categoria da loja.</summary>
    public class RequestShopItems : IWireMessage
    {
        public string Category { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Category has no null fallback and must be non-null.
            writer.Write(Category);
        }

        public static RequestShopItems ReadFrom(BinaryReader reader)
        {
            return new RequestShopItems { Category = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: compra de um item da loja.</summary>
    public class BuyShopItem : IWireMessage
    {
        /// <summary>
        /// MaxQuantity is not applied by WriteTo or ReadFrom. Quantity is a byte, so any value in
        /// 0..255, including 0, goes through.
        /// </summary>
        public const int MaxQuantity = 99;

        public long ItemDefinitionId { get; set; }
        public byte Quantity { get; set; } = 1;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ItemDefinitionId);
            writer.Write(Quantity);
        }

        public static BuyShopItem ReadFrom(BinaryReader reader)
        {
            var m = new BuyShopItem { ItemDefinitionId = reader.ReadInt64() };
            // Quantity keeps its default of 1 when the message ends after the Int64 id, so an
            // eight-byte message decodes as a purchase of one.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                m.Quantity = reader.ReadByte();
            return m;
        }
    }

    /// <summary>Cliente → server: verifica se um nick existe.</summary>
    public class CheckNickExists : IWireMessage
    {
        public string Nick { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Nick has no null fallback, so it must be set before writing.
            writer.Write(Nick);
        }

        public static CheckNickExists ReadFrom(BinaryReader reader)
        {
            return new CheckNickExists { Nick = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: coleta uma caixa de bônus.</summary>
    public class CollectBonusBox : IWireMessage
    {
        public int BoxId { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(BoxId);
        }

        public static CollectBonusBox ReadFrom(BinaryReader reader)
        {
            return new CollectBonusBox { BoxId = reader.ReadInt32() };
        }
    }

    /// <summary>Cliente → server: trocar nave. <c>DevMode</c> = modo dev.</summary>
    public class SelectShip : IWireMessage
    {
        public string ShipKey { get; set; } = string.Empty;
        public bool DevMode { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ShipKey ?? string.Empty);
            writer.Write(DevMode);
        }

        public static SelectShip ReadFrom(BinaryReader reader)
        {
            // Unlike most optional reads in these messages, this one checks CanSeek first. On a
            // stream without seeking, DevMode stays false rather than the Length access throwing
            // NotSupportedException.
            var m = new SelectShip { ShipKey = reader.ReadString() };
            // trailing DevMode (campo novo — tolera builds antigos sem ele)
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
                m.DevMode = reader.ReadBoolean();
            return m;
        }
    }

    /// <summary>Cliente → server: vende itens do inventário (no máximo 200 por mensagem ao ler).</summary>
    public class SellItems : IWireMessage
    {
        public List<long> InventoryItemIds { get; set; } = new List<long>();
        public bool Confirm { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // The full count is written, with no cap. ReadFrom keeps at most 200 ids but still
            // steps past the rest.
            writer.Write(InventoryItemIds.Count);
            foreach (var id in InventoryItemIds)
                writer.Write(id);
            writer.Write(Confirm);
        }

        public static SellItems ReadFrom(BinaryReader reader)
        {
            var m = new SellItems();
            // At most 200 ids are kept. A zero or negative count gives an empty list.
            int sent = reader.ReadInt32();
            // Example: a sent count of 250 gives count 200. The first loop keeps 200 ids, the
            // second reads and drops the other 50 (400 bytes), and Confirm then comes from the
            // byte after them.
            int count = Math.Min(sent, 200);
            for (int i = 0; i < count; i++)
                m.InventoryItemIds.Add(reader.ReadInt64());
            // Ids past the limit are read past, so Confirm is read from its own byte.
            for (int i = count; i < sent; i++)
                reader.ReadInt64();
            m.Confirm = reader.ReadBoolean();
            return m;
        }
    }

    /// <summary>Cliente/launcher → server: troca o idioma da conta (<c>en</c>/<c>es</c>).</summary>
    public class SetLanguageRequest : IWireMessage
    {
        public string Language { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // A null Language is sent as an empty string.
            writer.Write(Language ?? string.Empty);
        }

        public static SetLanguageRequest ReadFrom(BinaryReader reader)
        {
            return new SetLanguageRequest { Language = reader.ReadString() };
        }
    }

    /// <summary>Cliente → server: crash report (stack trace + contexto). Log capado por <see cref="Fit"/>.</summary>
    public class GameCrashReport : IWireMessage
    {
        /// <summary>Cap do último log ao escrever (chars, cauda que inclui o stack trace; corta do início).</summary>
        public const int MaxLogChars = 400000;

        /// <summary>Teto em BYTES UTF-8 do log. Um char pode virar até 3 bytes em UTF-8, então o tamanho em bytes
        /// é checado à parte.</summary>
        public const int MaxLogBytes = 700000;

        /// <summary>Aplica os dois tetos: corta pelo início (fica o stack trace no fim); se o UTF-8 continuar grande, encurta mais.</summary>
        public static string Fit(string log)
        {
            // Null is treated as an empty log, which passes both caps unchanged.
            if (log == null)
                log = string.Empty;
            // The cut is made at the start so the tail, where the stack trace sits, is kept. A
            // 500,000-char log keeps its last 400,000 chars.
            if (log.Length > MaxLogChars)
                log = log.Substring(log.Length - MaxLogChars);
            // Each pass drops the first quarter of what is left, until the UTF-8 size fits or the
            // string is empty. Example: 400,000 chars of 3-byte text are 1,200,000 bytes. One pass
            // keeps 300,000 chars (900,000 bytes), and a second keeps 225,000 chars (675,000
            // bytes), which is under MaxLogBytes.
            while (log.Length > 0 && System.Text.Encoding.UTF8.GetByteCount(log) > MaxLogBytes)
                log = log.Substring(log.Length / 4);
            return log;
        }

        public string Device { get; set; } = string.Empty;
        public string LastError { get; set; } = string.Empty;
        public long StartedUnix { get; set; }
        public int RanSeconds { get; set; }
        public string Note { get; set; } = string.Empty;
        public string Log { get; set; } = string.Empty;
        public bool Manual { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Device ?? string.Empty);
            writer.Write(LastError ?? string.Empty);
            writer.Write(StartedUnix);
            writer.Write(RanSeconds);
            writer.Write(Note ?? string.Empty);
            // Only Log passes through Fit; the other strings are written at full length.
            writer.Write(Fit(Log));
            writer.Write(Manual);
        }

        public static GameCrashReport ReadFrom(BinaryReader reader)
        {
            // Log is kept as received, since Fit is called on write only. Manual is read only when
            // the stream can seek and at least one byte remains; otherwise it stays false.
            var m = new GameCrashReport
            {
                Device = reader.ReadString(),
                LastError = reader.ReadString(),
                StartedUnix = reader.ReadInt64(),
                RanSeconds = reader.ReadInt32(),
                Note = reader.ReadString(),
                Log = reader.ReadString()
            };
            // trailing Manual (campo novo — tolera builds antigos).
            if (reader.BaseStream.CanSeek && reader.BaseStream.Length - reader.BaseStream.Position >= 1)
                m.Manual = reader.ReadBoolean();
            return m;
        }
    }

    /// <summary>Server → cliente: saldo de créditos.</summary>
    public class CreditsBalance : IWireMessage
    {
        /// <summary>Créditos (Int64).</summary>
        public long Credits { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Credits is written as eight bytes, so the full Int64 range, negatives included,
            // passes through.
            writer.Write(Credits);
        }

        public static CreditsBalance ReadFrom(BinaryReader reader)
        {
            return new CreditsBalance { Credits = reader.ReadInt64() };
        }
    }

    /// <summary>
    /// Server → cliente: drone mudou de fase.
    /// </summary>
    public class DronePhaseChange : IWireMessage
    {
        public int EntityId { get; set; }
        public byte Phase { get; set; }
        /// <summary>
        /// EntityId is written as an Int32, then Phase as one byte. ReadFrom reads them in that
        /// order and does not check Phase.
        /// </summary>
        public void WriteTo(BinaryWriter writer) { writer.Write(EntityId); writer.Write(Phase); }
        public static DronePhaseChange ReadFrom(BinaryReader reader) => new DronePhaseChange { EntityId = reader.ReadInt32(), Phase = reader.ReadByte() };
    }

    /// <summary>Estado da zona de equipamento.</summary>
    public class EquipZoneState : IWireMessage
    {
        public EquipZoneKind Kind { get; set; }

        /// <summary>
        /// Kind is cast to one byte and back, so an undefined enum value passes through the cast
        /// unchanged.
        /// </summary>
        public void WriteTo(BinaryWriter writer) { writer.Write((byte)Kind); }
        public static EquipZoneState ReadFrom(BinaryReader reader) => new EquipZoneState { Kind = (EquipZoneKind)reader.ReadByte() };
    }
}
