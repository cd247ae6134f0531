/*
 * Defines the binary wire format for auction traffic: a client bid or action, the server's live
 * view of running rounds and their lots, and the per-tier history of past rounds. Each message
 * type writes its fields with BinaryWriter and reads them back in the same order through a static
 * ReadFrom. Nested types such as lots and rounds are written inline by their parent, each list
 * preceded by its Int32 count. On reading, every list count is capped, at 200 lots or history
 * rounds and 10 live rounds. Null strings are written as empty strings, so decoded strings are
 * empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Klientská akce v aukci (přihození, otevření historie apod.).</summary>
    public class AuctionAction : IWireMessage
    {
        public byte Kind { get; set; }
        public byte Tier { get; set; }
        public long ItemDefinitionId { get; set; }
        public long RoundEndUnixMs { get; set; }
        public long Amount { get; set; }

        /// <summary>
        /// Writes a fixed 26-byte record: two single bytes, then three 8-byte integers, in exactly
        /// the order ReadFrom consumes them.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Kind);
            writer.Write(Tier);
            writer.Write(ItemDefinitionId);
            writer.Write(RoundEndUnixMs);
            writer.Write(Amount);
        }

        /// <summary>
        /// Object initializers evaluate in textual order, so the fields are read in the written
        /// order; reordering either method alone shifts every later field. A truncated stream makes
        /// BinaryReader throw EndOfStreamException.
        /// </summary>
        public static AuctionAction ReadFrom(BinaryReader reader)
        {
            return new AuctionAction
            {
                Kind = reader.ReadByte(),
                Tier = reader.ReadByte(),
                ItemDefinitionId = reader.ReadInt64(),
                RoundEndUnixMs = reader.ReadInt64(),
                Amount = reader.ReadInt64()
            };
        }
    }

    /// <summary>
    /// Jedna položka na aukci.
    /// </summary>
    public class AuctionLot
    {
        public long ItemDefinitionId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Kind { get; set; } = string.Empty;
        public string IconKey { get; set; } = string.Empty;
        public byte Rarity { get; set; }
        /// <summary>
        /// Defaults to 1, so a lot built without setting Quantity counts as one item; ReadFrom
        /// always overwrites it with the wire value.
        /// </summary>
        public int Quantity { get; set; } = 1;
        public string Description { get; set; } = string.Empty;
        public string StatLabel { get; set; } = string.Empty;
        public long StartBid { get; set; }
        public long MinIncrement { get; set; }
        public long HighBid { get; set; }
        public string HighBidder { get; set; } = string.Empty;
        public bool MineHigh { get; set; }
        public long MyBid { get; set; }
        /// <summary>Počet přihazujících.</summary>
        public int BidderCount { get; set; }
        /// <summary>Kód důvodu, proč nelze přihodit; prázdné = přihodit lze.</summary>
        public string Blocked { get; set; } = string.Empty;

        /// <summary>
        /// Not a message on its own: it is only written inside AuctionRoundState.WriteTo. Null
        /// strings are replaced by empty ones because BinaryWriter.Write(string) throws on null.
        /// Strings go out length-prefixed, so they may hold any text.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ItemDefinitionId);
            writer.Write(Name ?? string.Empty);
            writer.Write(Kind ?? string.Empty);
            writer.Write(IconKey ?? string.Empty);
            writer.Write(Rarity);
            writer.Write(Quantity);
            writer.Write(Description ?? string.Empty);
            writer.Write(StatLabel ?? string.Empty);
            writer.Write(StartBid);
            writer.Write(MinIncrement);
            writer.Write(HighBid);
            writer.Write(HighBidder ?? string.Empty);
            writer.Write(MineHigh);
            writer.Write(MyBid);
            writer.Write(BidderCount);
            writer.Write(Blocked ?? string.Empty);
        }

        /// <summary>
        /// Must stay field-for-field in step with WriteTo. Adding a field to one side only
        /// misaligns this lot and every lot and field after it in the round.
        /// </summary>
        public static AuctionLot ReadFrom(BinaryReader reader)
        {
            return new AuctionLot
            {
                ItemDefinitionId = reader.ReadInt64(),
                Name = reader.ReadString(),
                Kind = reader.ReadString(),
                IconKey = reader.ReadString(),
                Rarity = reader.ReadByte(),
                Quantity = reader.ReadInt32(),
                Description = reader.ReadString(),
                StatLabel = reader.ReadString(),
                StartBid = reader.ReadInt64(),
                MinIncrement = reader.ReadInt64(),
                HighBid = reader.ReadInt64(),
                HighBidder = reader.ReadString(),
                MineHigh = reader.ReadBoolean(),
                MyBid = reader.ReadInt64(),
                BidderCount = reader.ReadInt32(),
                Blocked = reader.ReadString()
            };
        }
    }

    /// <summary>Jedno kolo aukce pro jeden tier.</summary>
    public class AuctionRoundState
    {
        public byte Tier { get; set; }
        public bool Running { get; set; }
        public byte Currency { get; set; }
        public long StartUnixMs { get; set; }
        public long EndUnixMs { get; set; }
        public string EndLabel { get; set; } = string.Empty;
        /// <summary>
        /// Written and read as a 4-byte single-precision float.
        /// </summary>
        public float LoserFee { get; set; }
        public bool Finished { get; set; }
        public long NextStartUnixMs { get; set; }
        /// <summary>
        /// Starts as an empty list and must stay non-null, because WriteTo reads Lots.Count
        /// directly.
        /// </summary>
        public List<AuctionLot> Lots { get; set; } = new List<AuctionLot>();

        /// <summary>
        /// Lot data follows the fixed round header: an Int32 count, then each lot's own encoding
        /// back to back.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Tier);
            writer.Write(Running);
            writer.Write(Currency);
            writer.Write(StartUnixMs);
            writer.Write(EndUnixMs);
            writer.Write(EndLabel ?? string.Empty);
            writer.Write(LoserFee);
            writer.Write(Finished);
            writer.Write(NextStartUnixMs);
            writer.Write(Lots.Count);
            foreach (AuctionLot lot in Lots)
            {
                lot.WriteTo(writer);
            }
        }

        public static AuctionRoundState ReadFrom(BinaryReader reader)
        {
            AuctionRoundState round = new AuctionRoundState
            {
                Tier = reader.ReadByte(),
                Running = reader.ReadBoolean(),
                Currency = reader.ReadByte(),
                StartUnixMs = reader.ReadInt64(),
                EndUnixMs = reader.ReadInt64(),
                EndLabel = reader.ReadString(),
                LoserFee = reader.ReadSingle(),
                Finished = reader.ReadBoolean(),
                NextStartUnixMs = reader.ReadInt64()
            };
            // A peer can send at most 200 lots that decode correctly. A count of 350 reads only
            // 200 lots, leaving the remaining lot bytes to be read as whatever follows. A negative
            // count gives a negative minimum, so the loop adds nothing.
            int count = Math.Min(reader.ReadInt32(), 200);
            for (int i = 0; i < count; i++)
            {
                round.Lots.Add(AuctionLot.ReadFrom(reader));
            }
            return round;
        }
    }

    /// <summary>Stav aukcí: kola jednotlivých tierů + výsledek poslední akce.</summary>
    public class AuctionState : IWireMessage
    {
        /// <summary>
        /// Values for ResultKind. ResultNone is 0, which is also the property's default, so a state
        /// that never sets a result reports none.
        /// </summary>
        public const byte ResultNone = 0;
        public const byte ResultOk = 1;
        public const byte ResultError = 2;

        public long ServerUnixMs { get; set; }
        public List<AuctionRoundState> Rounds { get; set; } = new List<AuctionRoundState>();
        public byte ResultKind { get; set; }
        public string ResultText { get; set; } = string.Empty;
        public byte ResultTier { get; set; }
        public long ResultItemDefinitionId { get; set; }

        /// <summary>
        /// Writes the server time, then all rounds with their nested lots, and only then the result
        /// of the last action. The result block sits behind the variable-length round data, so a
        /// reader finds it only by decoding every round first.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ServerUnixMs);
            writer.Write(Rounds.Count);
            foreach (AuctionRoundState round in Rounds)
            {
                round.WriteTo(writer);
            }
            writer.Write(ResultKind);
            writer.Write(ResultText ?? string.Empty);
            writer.Write(ResultTier);
            writer.Write(ResultItemDefinitionId);
        }

        public static AuctionState ReadFrom(BinaryReader reader)
        {
            AuctionState state = new AuctionState { ServerUnixMs = reader.ReadInt64() };
            // At most 10 rounds are read. With 12 written, two rounds' bytes would be read as the
            // result fields.
            int count = Math.Min(reader.ReadInt32(), 10);
            for (int i = 0; i < count; i++)
            {
                state.Rounds.Add(AuctionRoundState.ReadFrom(reader));
            }
            // The result fields are read only after every round and lot has been consumed,
            // matching WriteTo.
            state.ResultKind = reader.ReadByte();
            state.ResultText = reader.ReadString();
            state.ResultTier = reader.ReadByte();
            state.ResultItemDefinitionId = reader.ReadInt64();
            return state;
        }
    }

    /// <summary>Jedna položka historie aukcí (z minulého kola).</summary>
    public class AuctionHistoryLot
    {
        public long ItemDefinitionId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Kind { get; set; } = string.Empty;
        public string IconKey { get; set; } = string.Empty;
        public byte Rarity { get; set; }
        /// <summary>
        /// Same default of 1 as AuctionLot.Quantity; ReadFrom always replaces it.
        /// </summary>
        public int Quantity { get; set; } = 1;
        public string Winner { get; set; } = string.Empty;
        public long Amount { get; set; }
        public int BidderCount { get; set; }
        /// <summary>Moje podání.</summary>
        public long MyBid { get; set; }
        public bool Won { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ItemDefinitionId);
            writer.Write(Name ?? string.Empty);
            writer.Write(Kind ?? string.Empty);
            writer.Write(IconKey ?? string.Empty);
            writer.Write(Rarity);
            writer.Write(Quantity);
            writer.Write(Winner ?? string.Empty);
            writer.Write(Amount);
            writer.Write(BidderCount);
            writer.Write(MyBid);
            writer.Write(Won);
        }

        public static AuctionHistoryLot ReadFrom(BinaryReader reader)
        {
            return new AuctionHistoryLot
            {
                ItemDefinitionId = reader.ReadInt64(),
                Name = reader.ReadString(),
                Kind = reader.ReadString(),
                IconKey = reader.ReadString(),
                Rarity = reader.ReadByte(),
                Quantity = reader.ReadInt32(),
                Winner = reader.ReadString(),
                Amount = reader.ReadInt64(),
                BidderCount = reader.ReadInt32(),
                MyBid = reader.ReadInt64(),
                Won = reader.ReadBoolean()
            };
        }
    }

    /// <summary>
    /// Has no serializer of its own: AuctionHistory writes and reads its fields inline in the order
    /// EndUnixMs, Label, Currency, then the lot list.
    /// </summary>
    public class AuctionHistoryRound
    {
        public long EndUnixMs { get; set; }
        public string Label { get; set; } = string.Empty;
        public byte Currency { get; set; }
        public List<AuctionHistoryLot> Lots { get; set; } = new List<AuctionHistoryLot>();
    }

    /// <summary>
    /// Historie aukcí: minulá kola jednoho tieru.
    /// </summary>
    public class AuctionHistory : IWireMessage
    {
        public byte Tier { get; set; }
        public List<AuctionHistoryRound> Rounds { get; set; } = new List<AuctionHistoryRound>();

        /// <summary>
        /// Two nested count-prefixed levels: the round count, then for each round its header
        /// fields, its lot count and its lots.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Tier);
            writer.Write(Rounds.Count);
            foreach (AuctionHistoryRound round in Rounds)
            {
                writer.Write(round.EndUnixMs);
                writer.Write(round.Label ?? string.Empty);
                writer.Write(round.Currency);
                writer.Write(round.Lots.Count);
                foreach (AuctionHistoryLot lot in round.Lots)
                {
                    lot.WriteTo(writer);
                }
            }
        }

        public static AuctionHistory ReadFrom(BinaryReader reader)
        {
            AuctionHistory history = new AuctionHistory { Tier = reader.ReadByte() };
            // Reads at most 200 rounds; a negative count reads none.
            int roundCount = Math.Min(reader.ReadInt32(), 200);
            for (int i = 0; i < roundCount; i++)
            {
                AuctionHistoryRound round = new AuctionHistoryRound
                {
                    EndUnixMs = reader.ReadInt64(),
                    Label = reader.ReadString(),
                    Currency = reader.ReadByte()
                };
                // Each round is capped separately at 200 lots, so one history can decode at most
                // 200 × 200 = 40,000 lots.
                int lotCount = Math.Min(reader.ReadInt32(), 200);
                for (int j = 0; j < lotCount; j++)
                {
                    round.Lots.Add(AuctionHistoryLot.ReadFrom(reader));
                }
                history.Rounds.Add(round);
            }
            return history;
        }
    }
}
