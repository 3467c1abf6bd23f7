/*
 * Lets Unity.Properties visit ProtoGridSave by exposing its width, height, cells and isValid
 * fields as named, writable properties. Each property reads and writes the field on a container
 * passed by ref. The file also defines two enums. BeastSpecies is numbered implicitly.
 * CellContents gives each map cell kind a one-character code.
 */
using System.Collections.Generic;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    internal class BeastBreaker_Roguelike_RogueMovement_ProtoGridSave_PropertyBag : ContainerPropertyBag<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave>
    {
        public BeastBreaker_Roguelike_RogueMovement_ProtoGridSave_PropertyBag()
        {
            AddProperty(new width_Property());
            AddProperty(new height_Property());
            // The List<CellSave> type is registered before cells is added, so the property system
            // can visit the list's elements.
            PropertyBag.RegisterList<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave, System.Collections.Generic.List<global::BeastBreaker.Roguelike.RogueMovement.CellSave>, global::BeastBreaker.Roguelike.RogueMovement.CellSave>();
            AddProperty(new cells_Property());
            AddProperty(new isValid_Property());
        }

        class width_Property : Property<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave, int>
        {
            public override string Name => "width";
            public override bool IsReadOnly => false;
            /// <summary>
            /// The container is taken by ref, so a SetValue on a struct container changes the
            /// caller's copy rather than a local copy.
            /// </summary>
            public override int GetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container) => container.width;
            public override void SetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container, int value) => container.width = value;
        }

        class height_Property : Property<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave, int>
        {
            public override string Name => "height";
            public override bool IsReadOnly => false;
            public override int GetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container) => container.height;
            public override void SetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container, int value) => container.height = value;
        }

        class cells_Property : Property<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave, System.Collections.Generic.List<global::BeastBreaker.Roguelike.RogueMovement.CellSave>>
        {
            public override string Name => "cells";
            public override bool IsReadOnly => false;
            public override List<global::BeastBreaker.Roguelike.RogueMovement.CellSave> GetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container) => container.cells;
            public override void SetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container, List<global::BeastBreaker.Roguelike.RogueMovement.CellSave> value) => container.cells = value;
        }

        class isValid_Property : Property<global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave, bool>
        {
            public override string Name => "isValid";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container) => container.isValid;
            public override void SetValue(ref global::BeastBreaker.Roguelike.RogueMovement.ProtoGridSave container, bool value) => container.isValid = value;
        }
    }
}

namespace BeastBreaker.Data
{
    /// <summary>
    /// Members have implicit values starting at 0, so None is the default, and inserting a member
    /// before the end shifts the numbers of every later member.
    /// </summary>
    public enum BeastSpecies
    {
        None,
        Boar,
        Frog,
        Tiger,
        Shark,
        Tutorial,
        Bird,
        Turtle,
        Flower,
        Crab,
        Octopus,
        Eggle,
        Antlion,
        Butterfly,
        Dragon,
        Tutorial_Bird,
    }
}

namespace BeastBreaker.Roguelike.RogueMovement
{
    /// <summary>
    /// Each value is a char code, so a grid cell maps to one character. For example, a cell stored
    /// as 'X' casts to Wall, and (char)CellContents.Battle gives '1'. Every code is distinct, so
    /// the mapping works both ways.
    /// </summary>
    public enum CellContents
    {
        Empty = '_',
        Sand = '!',
        Wall = 'X',
        Spawn = '0',
        Exit = '^',
        Ability = 'A',
        RareAbility = 'B',
        Rest = 'R',
        Smith = 'S',
        Shop = 'M',
        Battle = '1',
        Elite = '2',
        Boss = '3',
        RelicMinor = 'Y',
        RelicMajor = 'Z',
    }
}
