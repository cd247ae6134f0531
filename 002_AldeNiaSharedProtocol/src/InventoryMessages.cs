/*
 * Carries a pilot's whole equipment and inventory state in one message. EquipmentData writes four
 * slot lists and three item lists through shared count-prefixed helpers, which hand each entry to
 * EquipmentSlot or InventoryItemEntry. After the lists comes a chain of blocks for configuration,
 * ship, pet and upgrade data. ReadFrom always reads the lists, but reads each later block only
 * while bytes remain on a seekable stream, so a payload that ends early keeps the property
 * defaults for everything after that point. Write order and read order must stay in lockstep,
 * block for block.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    public class EquipmentSlot
    {
        public string SlotCategory { get; set; } = string.Empty;
        public int SlotIndex { get; set; }
        public long InventoryItemId { get; set; }

        /// <summary>
        /// BinaryWriter throws on a null string, so SlotCategory must not be set to null before
        /// serializing; its default is an empty string.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(SlotCategory);
            writer.Write(SlotIndex);
            writer.Write(InventoryItemId);
        }

        public static EquipmentSlot ReadFrom(BinaryReader reader)
        {
            return new EquipmentSlot
            {
                SlotCategory = reader.ReadString(),
                SlotIndex = reader.ReadInt32(),
                InventoryItemId = reader.ReadInt64()
            };
        }
    }

    public class InventoryItemEntry
    {
        public long Id { get; set; }
        public long ItemDefinitionId { get; set; }
        public string Kind { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string IconKey { get; set; } = string.Empty;
        public int Tier { get; set; }
        public int Quantity { get; set; }
        public string StatLabel { get; set; } = string.Empty;

        /// <summary>
        /// This order is the wire order and ReadFrom mirrors it exactly. All four string fields
        /// must be non-null for the writer.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(ItemDefinitionId);
            writer.Write(Kind);
            writer.Write(Name);
            writer.Write(IconKey);
            writer.Write(Tier);
            writer.Write(Quantity);
            writer.Write(StatLabel);
        }

        public static InventoryItemEntry ReadFrom(BinaryReader reader)
        {
            return new InventoryItemEntry
            {
                Id = reader.ReadInt64(),
                ItemDefinitionId = reader.ReadInt64(),
                Kind = reader.ReadString(),
                Name = reader.ReadString(),
                IconKey = reader.ReadString(),
                Tier = reader.ReadInt32(),
                Quantity = reader.ReadInt32(),
                StatLabel = reader.ReadString()
            };
        }
    }

    public class EquipmentData : IWireMessage
    {
        public List<EquipmentSlot> Configuration1 { get; set; } = new List<EquipmentSlot>();
        public List<EquipmentSlot> Configuration2 { get; set; } = new List<EquipmentSlot>();
        public List<EquipmentSlot> DefensiveDrones { get; set; } = new List<EquipmentSlot>();
        public List<EquipmentSlot> AttackDrones { get; set; } = new List<EquipmentSlot>();
        public List<InventoryItemEntry> InventoryItems { get; set; } = new List<InventoryItemEntry>();
        // Stackable resources: their own list and their own row in the
        // inventory window.
        public List<InventoryItemEntry> Materials { get; set; } = new List<InventoryItemEntry>();

        // Which of the two weapon configurations is in use (1 or 2).
        public byte ActiveConfiguration { get; set; } = 1;

        /// <summary>
        /// Positions of the defensive drone weapon slots.
        /// </summary>
        public List<byte> DefensiveDroneWeaponSlots { get; set; } = new List<byte>();

        /// <summary>
        /// Seconds left until the player may switch configuration again.
        /// </summary>
        public float ConfigSwitchCooldownSeconds { get; set; } = -1f;

        // Ships: the active one plus how many slots of each type it has fitted.
        public string ActiveShipKey { get; set; } = "ship_aeron";
        /// <summary>
        /// These defaults (20 laser, 5 generator, 3 extra slots) survive when a payload stops
        /// before the ship block.
        /// </summary>
        public byte LaserSlots { get; set; } = 20;
        public byte GeneratorSlots { get; set; } = 5;
        public byte ExtraSlots { get; set; } = 3;
        // Ship items the pilot owns.
        public List<InventoryItemEntry> OwnedShips { get; set; } = new List<InventoryItemEntry>();

        // Pet bonus per level.
        public float PetDamageBonusPerLevel { get; set; }
        public float PetHpBonusPerLevel { get; set; }

        // Per item: upgrade level and failed upgrade attempts.
        public Dictionary<long, int> UpgradeLevels { get; set; } = new Dictionary<long, int>();
        public Dictionary<long, int> UpgradeFails { get; set; } = new Dictionary<long, int>();

        /// <summary>
        /// Null by default. WriteTo writes a new UpgradeTable in its place when null, and ReadFrom
        /// leaves it null if the payload ends before the upgrade block.
        /// </summary>
        public UpgradeTable Upgrades { get; set; }

        /// <summary>
        /// An id that is not in the dictionary counts as level 0 instead of throwing. WriteTo
        /// relies on this when an id appears only in UpgradeFails.
        /// </summary>
        public int UpgradeLevelOf(long inventoryItemId)
        {
            int level;
            return UpgradeLevels.TryGetValue(inventoryItemId, out level) ? level : 0;
        }

        /// <summary>
        /// Same lookup as UpgradeLevelOf: an id that is not present gives 0 failed attempts.
        /// </summary>
        public int UpgradeFailsOf(long inventoryItemId)
        {
            int fails;
            return UpgradeFails.TryGetValue(inventoryItemId, out fails) ? fails : 0;
        }

        // Pet: level and open slot counts.
        public byte PetSlotsOpenAtStart { get; set; } = 10;
        /// <summary>
        /// These defaults (10 and 1) survive when the payload ends before the pet block; PetLevel
        /// then stays 0.
        /// </summary>
        public byte PetSlotsAllOpenLevel { get; set; } = 1;
        public int PetLevel { get; set; }

        /// <summary>
        /// Writes a four-byte count, then each slot. ReadSlots reads the count first and loops that
        /// many times, so a negative count gives an empty list.
        /// </summary>
        private static void WriteSlots(BinaryWriter writer, List<EquipmentSlot> slots)
        {
            writer.Write(slots.Count);
            foreach (EquipmentSlot slot in slots)
            {
                slot.WriteTo(writer);
            }
        }

        private static List<EquipmentSlot> ReadSlots(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<EquipmentSlot> slots = new List<EquipmentSlot>();
            for (int i = 0; i < count; i++)
            {
                slots.Add(EquipmentSlot.ReadFrom(reader));
            }
            return slots;
        }

        /// <summary>
        /// Same count-then-entries framing as WriteSlots. It is shared by InventoryItems, Materials
        /// and OwnedShips.
        /// </summary>
        private static void WriteItems(BinaryWriter writer, List<InventoryItemEntry> items)
        {
            writer.Write(items.Count);
            foreach (InventoryItemEntry item in items)
            {
                item.WriteTo(writer);
            }
        }

        private static List<InventoryItemEntry> ReadItems(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<InventoryItemEntry> items = new List<InventoryItemEntry>();
            for (int i = 0; i < count; i++)
            {
                items.Add(InventoryItemEntry.ReadFrom(reader));
            }
            return items;
        }

        /// <summary>
        /// Block order: four slot lists, inventory, materials, configuration byte, drone weapon
        /// slots, cooldown, ship block, pet bonuses, upgrade block, pet level block. ReadFrom's
        /// optional checks fall on these block boundaries, so a new field belongs at the end.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            WriteSlots(writer, Configuration1);
            WriteSlots(writer, Configuration2);
            WriteSlots(writer, DefensiveDrones);
            WriteSlots(writer, AttackDrones);
            WriteItems(writer, InventoryItems);
            WriteItems(writer, Materials);
            writer.Write(ActiveConfiguration);
            // The count is a four-byte int even though each entry is one byte; for example, three
            // slots take 4 + 3 bytes.
            writer.Write(DefensiveDroneWeaponSlots.Count);
            foreach (byte slot in DefensiveDroneWeaponSlots)
            {
                writer.Write(slot);
            }
            writer.Write(ConfigSwitchCooldownSeconds);
            // A null ship key is sent as an empty string so that the string write does not throw.
            writer.Write(ActiveShipKey ?? string.Empty);
            writer.Write(LaserSlots);
            writer.Write(GeneratorSlots);
            writer.Write(ExtraSlots);
            WriteItems(writer, OwnedShips);
            writer.Write(PetDamageBonusPerLevel);
            writer.Write(PetHpBonusPerLevel);
            // Ids from both dictionaries are merged so each item goes out once with both its level
            // and its fail count. For example, an id found only in UpgradeFails is sent with level
            // 0.
            HashSet<long> ids = new HashSet<long>(UpgradeLevels.Keys);
            ids.UnionWith(UpgradeFails.Keys);
            writer.Write(ids.Count);
            foreach (long id in ids)
            {
                writer.Write(id);
                writer.Write((byte)UpgradeLevelOf(id));
                // Fail counts above 255 are capped to fit the byte; for example, 300 goes out as
                // 255.
                writer.Write((byte)Math.Min(255, UpgradeFailsOf(id)));
            }
            (Upgrades ?? new UpgradeTable()).WriteTo(writer);
            writer.Write(PetLevel);
            writer.Write(PetSlotsOpenAtStart);
            writer.Write(PetSlotsAllOpenLevel);
        }

        public static EquipmentData ReadFrom(BinaryReader reader)
        {
            EquipmentData data = new EquipmentData();
            data.Configuration1 = ReadSlots(reader);
            data.Configuration2 = ReadSlots(reader);
            data.DefensiveDrones = ReadSlots(reader);
            data.AttackDrones = ReadSlots(reader);
            data.InventoryItems = ReadItems(reader);
            data.Materials = ReadItems(reader);
            // Each optional block checks CanSeek first, because Position and Length throw on a
            // non-seekable stream. On such a stream, every block from here on keeps its default.
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                data.ActiveConfiguration = reader.ReadByte();
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Once this block starts, the count and all its bytes are read with no per-entry
                // length check.
                int weaponCount = reader.ReadInt32();
                for (int i = 0; i < weaponCount; i++)
                {
                    data.DefensiveDroneWeaponSlots.Add(reader.ReadByte());
                }
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                data.ConfigSwitchCooldownSeconds = reader.ReadSingle();
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // The ship block is all or nothing. If at least one byte remains, the key, the
                // three slot counts and the owned-ship list are all read.
                data.ActiveShipKey = reader.ReadString();
                data.LaserSlots = reader.ReadByte();
                data.GeneratorSlots = reader.ReadByte();
                data.ExtraSlots = reader.ReadByte();
                data.OwnedShips = ReadItems(reader);
            }
            // Newer fields: an older server build simply stops the payload here.
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                data.PetDamageBonusPerLevel = reader.ReadSingle();
                data.PetHpBonusPerLevel = reader.ReadSingle();
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Each id fills both dictionaries, so after a round trip every id has an entry in
                // UpgradeLevels and in UpgradeFails, even if it had only one before.
                int ids = reader.ReadInt32();
                for (int i = 0; i < ids; i++)
                {
                    long id = reader.ReadInt64();
                    data.UpgradeLevels[id] = reader.ReadByte();
                    data.UpgradeFails[id] = reader.ReadByte();
                }
                // The table belongs to the same block as the id list, so it is read only when that
                // block is present.
                data.Upgrades = UpgradeTable.ReadFrom(reader);
            }
            if (reader.BaseStream.CanSeek && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Last block, read as one unit: a four-byte level followed by two slot-count
                // bytes.
                data.PetLevel = reader.ReadInt32();
                data.PetSlotsOpenAtStart = reader.ReadByte();
                data.PetSlotsAllOpenLevel = reader.ReadByte();
            }
            return data;
        }
    }
}
