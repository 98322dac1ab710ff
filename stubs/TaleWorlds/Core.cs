// Stand-in for the game's TaleWorlds.Core: only what MagicArrows calls.
using System;
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Core
{
    public class Game
    {
        public static Game Current { get; set; }
        public Monster HumanMonster;
    }

    public class Monster
    {
        public sbyte ThoraxLookDirectionBoneIndex;
    }

    public class ItemObject
    {
        // the game's items
        public static List<ItemObject> All = new List<ItemObject>();
        public string Name;
    }

    public enum EquipmentIndex
    {
        Weapon0, Weapon1, Weapon2, Weapon3, Weapon4
    }

    public struct EquipmentElement
    {
        public ItemObject Item;

        public EquipmentElement(ItemObject item)
        {
            Item = item;
        }

        public bool IsEmpty => Item == null;
    }

    public class Equipment
    {
        private readonly EquipmentElement[] _slots = new EquipmentElement[5];

        public EquipmentElement this[EquipmentIndex index]
        {
            get => _slots[(int)index];
            set => _slots[(int)index] = value;
        }

        public EquipmentElement GetEquipmentFromSlot(EquipmentIndex index) => this[index];
    }

    /// <summary>
    /// This enum is empty here, unlike the game's WeaponFlags, which defines named weapon flags.
    /// </summary>
    [Flags]
    public enum WeaponFlags : ulong
    {
    }

    [Flags]
    public enum BlowFlags
    {
        CrushThrough = 1
    }

    public enum BoneBodyPartType { Chest }

    public enum AgentAttackType { Standard }

    public enum StrikeType { Thrust }

    public enum DamageTypes { Pierce }

    public struct BlowWeaponRecord
    {
        public bool IsValid;
        public Vec3 CurrentPosition, StartingPosition;
        public int MissileItemKind;
        public WeaponFlags WeaponFlags;
    }

    public struct Blow
    {
        public int OwnerId;
        public BoneBodyPartType VictimBodyPart;
        public AgentAttackType AttackType;
        public BlowWeaponRecord WeaponRecord, MissileRecord;
        public bool NoIgnore, DamageCalculated;
        public float AttackerStunPeriod, DefenderStunPeriod, BaseMagnitude, MovementSpeedDamageModifier, AbsorbedByArmor;
        public BlowFlags BlowFlag;
        public Vec3 Position, Direction;
        public sbyte BoneIndex;
        public int InflictedDamage, SelfInflictedDamage;
        public StrikeType StrikeType;
        public DamageTypes DamageType;

        public Blow(int ownerId) : this()
        {
            OwnerId = ownerId;
        }
    }
}
