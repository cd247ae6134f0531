/*
 * Defines two combat messages: a shot being fired and a shot landing. Each has a WriteTo that
 * writes its fields in a fixed order and a static ReadFrom that reads them back in the same order.
 * ProjectileFired has two trailing fields that ReadFrom takes only while bytes remain, so a
 * shorter payload still decodes with those fields left at zero. ProjectileHit has no optional tail
 * and needs every field present.
 */
using System.IO;

namespace AldeNia.Shared.Protocol
{
    public class ProjectileFired : IWireMessage
    {
        public int ProjectileId { get; set; }
        public int ShooterEntityId { get; set; }
        public float OriginX { get; set; }
        public float OriginY { get; set; }
        public float DirectionDegrees { get; set; }
        public float Speed { get; set; }
        public float MaxDistance { get; set; }
        public bool OuterWave { get; set; }

        // Inner-wave fan spread across the muzzle; the client places the
        // visual beam by it so it lines up with this damage ray.
        public float LateralOffset { get; set; }

        // The shooter's lock, 0 = free (older clients send none).
        public int LockTargetId { get; set; }

        /// <summary>
        /// Layout: two ints, five floats and a one-byte bool make a 29-byte fixed part.
        /// LateralOffset and LockTargetId then add four bytes each, for 37 bytes in all. Reordering
        /// these writes breaks ReadFrom.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ProjectileId);
            writer.Write(ShooterEntityId);
            writer.Write(OriginX);
            writer.Write(OriginY);
            writer.Write(DirectionDegrees);
            writer.Write(Speed);
            writer.Write(MaxDistance);
            writer.Write(OuterWave);
            writer.Write(LateralOffset);
            writer.Write(LockTargetId);
        }

        public static ProjectileFired ReadFrom(BinaryReader reader)
        {
            ProjectileFired message = new ProjectileFired
            {
                ProjectileId = reader.ReadInt32(),
                ShooterEntityId = reader.ReadInt32(),
                OriginX = reader.ReadSingle(),
                OriginY = reader.ReadSingle(),
                DirectionDegrees = reader.ReadSingle(),
                Speed = reader.ReadSingle(),
                MaxDistance = reader.ReadSingle(),
                OuterWave = reader.ReadBoolean()
            };
            // The tail checks compare against the end of the stream, so the stream must hold this
            // message alone. A 29-byte payload skips both reads and leaves LateralOffset and
            // LockTargetId at 0.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                message.LateralOffset = reader.ReadSingle();
            }
            // LockTargetId is read only when four full bytes remain. For example, a 33-byte
            // payload (29 plus the offset) leaves it at 0.
            if (reader.BaseStream.Position + 4 <= reader.BaseStream.Length)
            {
                message.LockTargetId = reader.ReadInt32();
            }
            return message;
        }
    }

    public class ProjectileHit : IWireMessage
    {
        public int ProjectileId { get; set; }
        public int ShooterEntityId { get; set; }
        public int TargetEntityId { get; set; }
        public float Damage { get; set; }
        public float HitX { get; set; }
        public float HitY { get; set; }

        /// <summary>
        /// Fixed 24-byte layout of three ints and three floats. ReadFrom reads them in this same
        /// order with no length checks.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ProjectileId);
            writer.Write(ShooterEntityId);
            writer.Write(TargetEntityId);
            writer.Write(Damage);
            writer.Write(HitX);
            writer.Write(HitY);
        }

        public static ProjectileHit ReadFrom(BinaryReader reader)
        {
            return new ProjectileHit
            {
                ProjectileId = reader.ReadInt32(),
                ShooterEntityId = reader.ReadInt32(),
                TargetEntityId = reader.ReadInt32(),
                Damage = reader.ReadSingle(),
                HitX = reader.ReadSingle(),
                HitY = reader.ReadSingle()
            };
        }
    }
}
