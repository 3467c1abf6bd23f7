/*
 * Unlock screen for a biome: SetData loads the biome data by address, shows its display name, then
 * loads its background sprite into the image.
 */
namespace BeastBreaker.UI
{
    using AssetManagement;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.UI;
    using Galnefen.Localization;

    public class BiomeUnlockView : GenericUnlockView
    {
        public Image image;
        public TextView nameField;

        public override async Task SetData(string biomeAddress)
        {
            var biome = await BBAssetManager.I.Load<Data.BiomeData>(biomeAddress, BBAssetGroup.HomeBase, $"biome data '{biomeAddress}' for {nameof(BiomeUnlockView)}");

            nameField.SetString(biome.displayName);
            // This load must follow the first, since the sprite address is a field of the loaded
            // biome; both loads use the HomeBase group.
            image.sprite = await BBAssetManager.I.Load<Sprite>(biome.backgroundImage, BBAssetGroup.HomeBase, $"{biome} background sprite");
        }
    }
}
