/*
 * Shows a newly unlocked weapon type. It parses the data string as a WeaponType name, sets the
 * name text from the lookup, and then awaits the icon sprite load.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.UI
{
    public class WeaponTypeUnlockView : GenericUnlockView
    {
        public WeaponSlotLookup slotLookup;

        public Image icon;
        public TextView nameField;

        
        public override async Task SetData(string data)
        {
            // Enum.Parse throws on a string that matches no WeaponType member.
            var weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), data);
            nameField.SetString(slotLookup.GetWeaponName(weaponType));
            icon.sprite = await slotLookup.GetIcon(weaponType);
        }
    }
}
