/*
 * Carries shop listings and purchase replies. ShopItemsData writes each item's core fields through
 * ShopItemEntry, then makes two more passes over the same items. The first pass adds the alixium
 * price and tier, the second the czk price and full czk price. These premium fields therefore sit
 * in tails parallel to Items, not inside each entry. ReadFrom rebuilds the entries first and fills
 * each tail only if bytes remain. ShopPurchaseResult and NickExistsResult are fixed-layout
 * replies.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    public class ShopItemEntry
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string IconKey { get; set; } = string.Empty;
        public int PriceCredits { get; set; }
        public int PriceAlixium { get; set; }
        public int PriceCzk { get; set; }
        // Undiscounted czk, for the strikethrough on the shop row.
        public int PriceCzkFull { get; set; }
        // Stat-box text beside the tile ("do 50 m", "+75 dmg wpn").
        public string StatLabel { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int Tier { get; set; } = 1;

        /// <summary>
        /// Writes only the id, name, icon, credit price, stat label and description. PriceAlixium,
        /// PriceCzk, PriceCzkFull and Tier travel in the ShopItemsData tails, so an entry
        /// serialized on its own loses them and reads back with Tier 1.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(Name);
            writer.Write(IconKey);
            writer.Write(PriceCredits);
            writer.Write(StatLabel);
            writer.Write(Description);
        }

        public static ShopItemEntry ReadFrom(BinaryReader reader)
        {
            return new ShopItemEntry
            {
                Id = reader.ReadInt64(),
                Name = reader.ReadString(),
                IconKey = reader.ReadString(),
                PriceCredits = reader.ReadInt32(),
                StatLabel = reader.ReadString(),
                Description = reader.ReadString()
            };
        }
    }

    public class ShopItemsData : IWireMessage
    {
        public string Category { get; set; } = string.Empty;
        public List<ShopItemEntry> Items { get; set; } = new List<ShopItemEntry>();

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Category);
            writer.Write(Items.Count);
            foreach (ShopItemEntry item in Items)
            {
                item.WriteTo(writer);
            }
            // Premium prices + tiers, parallel to Items (older clients skip).
            foreach (ShopItemEntry item in Items)
            {
                // Eight bytes per item, in Items order; for example, three items add 24 bytes.
                writer.Write(item.PriceAlixium);
                writer.Write(item.Tier);
            }
            // Czk prices, parallel to Items.
            foreach (ShopItemEntry item in Items)
            {
                // The second tail is also eight bytes per item, in the same order as the entries.
                writer.Write(item.PriceCzk);
                // Full price too: the client strikes it through when they differ.
                writer.Write(item.PriceCzkFull);
            }
        }

        public static ShopItemsData ReadFrom(BinaryReader reader)
        {
            ShopItemsData data = new ShopItemsData();
            data.Category = reader.ReadString();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                data.Items.Add(ShopItemEntry.ReadFrom(reader));
            }
            // Tail added later - older clients stop reading here fine.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Once the tail starts, one pair is read for every item already decoded, so the
                // tail must hold exactly Items.Count pairs.
                foreach (ShopItemEntry item in data.Items)
                {
                    item.PriceAlixium = reader.ReadInt32();
                    item.Tier = reader.ReadInt32();
                }
            }
            // Checked separately, so a payload that carries only the alixium tail leaves both czk
            // prices at 0.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                foreach (ShopItemEntry item in data.Items)
                {
                    item.PriceCzk = reader.ReadInt32();
                    item.PriceCzkFull = reader.ReadInt32();
                }
            }
            return data;
        }
    }

    public class ShopPurchaseResult : IWireMessage
    {
        public bool Success { get; set; }
        public string ItemName { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Fixed layout of a flag and two strings; ItemName and Message must be non-null for the
        /// writer.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Success);
            writer.Write(ItemName);
            writer.Write(Message);
        }

        public static ShopPurchaseResult ReadFrom(BinaryReader reader)
        {
            return new ShopPurchaseResult
            {
                Success = reader.ReadBoolean(),
                ItemName = reader.ReadString(),
                Message = reader.ReadString()
            };
        }
    }

    public class NickExistsResult : IWireMessage
    {
        public bool Exists { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Exists);
        }

        /// <summary>
        /// A single one-byte flag is the whole payload.
        /// </summary>
        public static NickExistsResult ReadFrom(BinaryReader reader)
        {
            return new NickExistsResult
            {
                Exists = reader.ReadBoolean()
            };
        }
    }
}
