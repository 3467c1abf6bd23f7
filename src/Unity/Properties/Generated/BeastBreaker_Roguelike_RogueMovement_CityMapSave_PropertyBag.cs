/*
 * Exposes the four fields of CityMapSave (width, height, cells and isValid) to Unity.Properties
 * visitors as named, writable properties, so code that walks property bags can read and write a
 * saved city map without reflection. The constructor fills the bag once, and visitors then
 * enumerate the properties in the order they were added. Each nested class pairs one Name string
 * with one field through GetValue and SetValue, and neither accessor changes the value on the way
 * through.
 */
using System.Collections.Generic;
using BeastBreaker.Roguelike.RogueMovement;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for CityMapSave.
    /// </summary>
    class BeastBreaker_Roguelike_RogueMovement_CityMapSave_PropertyBag : ContainerPropertyBag<CityMapSave>
    {
        /// <summary>
        /// Adding width and height before cells means a visitor meets both dimensions before it
        /// reaches the cell list.
        /// </summary>
        public BeastBreaker_Roguelike_RogueMovement_CityMapSave_PropertyBag()
        {
            AddProperty(new width_Property());
            AddProperty(new height_Property());
            // Registers a bag for List<CellSave> before cells is added, so a visitor that reaches
            // cells can step into each CellSave element.
            PropertyBag.RegisterList<CityMapSave, List<CellSave>, CellSave>();
            AddProperty(new cells_Property());
            AddProperty(new isValid_Property());
        }

        /// <summary>
        /// Taking the container by ref means that, if CityMapSave is a struct, SetValue changes the
        /// caller's instance and not a temporary copy.
        /// </summary>
        class width_Property : Property<CityMapSave, int>
        {
            public override string Name => "width";
            public override bool IsReadOnly => false;
            public override int GetValue(ref CityMapSave container) => container.width;
            public override void SetValue(ref CityMapSave container, int value) => container.width = value;
        }

        class height_Property : Property<CityMapSave, int>
        {
            public override string Name => "height";
            public override bool IsReadOnly => false;
            public override int GetValue(ref CityMapSave container) => container.height;
            public override void SetValue(ref CityMapSave container, int value) => container.height = value;
        }

        class cells_Property : Property<CityMapSave, List<CellSave>>
        {
            public override string Name => "cells";
            public override bool IsReadOnly => false;
            /// <summary>
            /// Returns the stored List&lt;CellSave&gt; object itself, so a visitor that edits its
            /// elements edits the map's cells directly.
            /// </summary>
            public override List<CellSave> GetValue(ref CityMapSave container) => container.cells;
            public override void SetValue(ref CityMapSave container, List<CellSave> value) => container.cells = value;
        }

        class isValid_Property : Property<CityMapSave, bool>
        {
            public override string Name => "isValid";
            public override bool IsReadOnly => false;
            public override bool GetValue(ref CityMapSave container) => container.isValid;
            public override void SetValue(ref CityMapSave container, bool value) => container.isValid = value;
        }
    }
}
