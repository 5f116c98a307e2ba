/*
 * Holds the two records the game works on: a unit type with its base statistics, and a unit placed
 * on the board. A placed unit keeps a reference to its type instead of its own copy of the
 * statistics, so changing the type's numbers changes every unit that points to it. Health and
 * ammunition belong to each unit and are seeded from the type.
 */
using System;
using UnityEngine;

namespace Guerra2D
{
    [Serializable]
    public sealed class UnitDefinition
    {
        public string Id;
        public string Name;
        public string Abbreviation;
        public string Description;
        public int MaxHealth;
        public int Movement;
        public int Range;
        public int Damage;
        public int MaxAmmunition;

        public UnitDefinition(string id, string name, string abbreviation, string description, int maxHealth, int movement, int range, int damage, int maxAmmunition)
        {
            Id = id;
            Name = name;
            Abbreviation = abbreviation;
            Description = description;
            MaxHealth = maxHealth;
            Movement = movement;
            Range = range;
            Damage = damage;
            MaxAmmunition = maxAmmunition;
        }
    }

    [Serializable]
    public sealed class BattleUnit
    {
        public int Id;
        public Team Team;
        public UnitDefinition Definition;
        public Vector2Int Position;
        public int Health;
        public bool Acted;
        public UnitSize Size;
        public int Ammunition;

        /// <summary>
        /// Health and ammunition start at the type's maxima, and Acted starts false so a new unit
        /// can act straight away.
        /// </summary>
        public BattleUnit(int id, Team team, UnitDefinition definition, Vector2Int position, UnitSize size)
        {
            Id = id;
            Team = team;
            Definition = definition;
            Position = position;
            Health = definition.MaxHealth;
            Acted = false;
            Size = size;
            Ammunition = definition.MaxAmmunition;
        }
    }
}
