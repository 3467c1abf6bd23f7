/*
 * Unlock screen for a companion: SetData loads the companion data by address and shows its full
 * name. It then loads the sprite prefab, spawns it under characterParent and shows one expression
 * on the new instance.
 */
namespace BeastBreaker.UI
{
    using AssetManagement;
    using Characters;
    using System.Threading.Tasks;
    using UnityEngine;
    using Galnefen.Localization;

    public class CompanionUnlockView : GenericUnlockView
    {
        public TextView nameField;

        public Transform characterParent;
        public bool isUpgrade;

        public override async Task SetData(string companionAddress)
        {
            var companion = await BBAssetManager.I.Load<Data.CompanionData>(companionAddress, BBAssetGroup.HomeBase, $"companion data '{companionAddress}' for {nameof(CompanionUnlockView)}");

            nameField.SetString(companion.fullName);

            // isUpgrade picks the upgrade expression instead of the unlock one.
            var expression = isUpgrade ? companion.upgradeExpression : companion.unlockExpression;

            var spritePrefab = await BBAssetManager.I.Load<GameObject>(companion.spritesPrefab, BBAssetGroup.HomeBase, $"sprite prefab for companion \"{companion.name}\" for {nameof(CompanionUnlockView)}");

            // Each SetData call spawns a new instance, and instances from earlier calls under
            // characterParent are not removed here.
            var character = Instantiate(spritePrefab, characterParent);
            var imageSprite = character.GetComponent<CharacterSpriteCollection>();
            imageSprite.assetGroup = BBAssetGroup.HomeBase;

            // Preload is awaited first, so SetExpression runs only after it completes.
            await imageSprite.Preload(expression);
            imageSprite.SetExpression(expression, true, true);
        }
    }
}
