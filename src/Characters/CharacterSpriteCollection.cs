using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using Galnefen;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace BeastBreaker.Characters
{
    /// <summary>
    /// A character's expression sprites, shown on one image. Sprites are loaded into assetGroup
    /// when preloaded or first shown.
    /// </summary>
    public class CharacterSpriteCollection : MonoBehaviour
    {
        [Serializable]
        public class Expression
        {
            public string name;
            public AssetReferenceSprite sprite;
        }

        public BBAssetGroup assetGroup = BBAssetGroup.Global;

        [SerializeField] private Image image;
        [SerializeField] private Expression[] expressions = new Expression[0];

        private readonly Dictionary<AssetReferenceSprite, Sprite> loadedSprites = new Dictionary<AssetReferenceSprite, Sprite>();
        private AssetReferenceSprite shownSprite;

        /// <summary>
        /// Shows the expression. A sprite that is not loaded yet is loaded first when loadIfNeeded,
        /// and otherwise left out with a warning. The sprite is the same for either facing: the
        /// actor mirrors itself.
        /// </summary>
        public void SetExpression(string expression, bool isFacingRight = true, bool loadIfNeeded = true)
        {
            var data = GetExpression(expression);
            if (data == null)
                return;

            shownSprite = data.sprite;
            if (loadedSprites.TryGetValue(shownSprite, out var sprite))
            {
                Show(sprite);
            }
            else if (loadIfNeeded)
            {
                var spriteRef = shownSprite;
                AsyncUtils.FireAndForget(async () =>
                {
                    var loaded = await Load(spriteRef, expression);
                    // Another expression may have been set while this one loaded.
                    if (this != null && shownSprite == spriteRef)
                        Show(loaded);
                });
            }
            else
            {
                Debug.LogWarning($"Expression \"{expression}\" of {name} was set before it was loaded", this);
            }
        }

        /// <summary>
        /// Loads the sprite of one expression.
        /// </summary>
        public async Task Preload(string expression)
        {
            var data = GetExpression(expression);
            if (data != null)
                await Load(data.sprite, expression);
        }

        public async Task PreloadAll()
        {
            await Task.WhenAll(expressions.Select(e => Preload(e.name)));
        }

        public void Hide()
        {
            image.enabled = false;
            shownSprite = null;
        }

        private Expression GetExpression(string expression)
        {
            var data = expressions.FirstOrDefault(e => e.name == expression);
            if (data == null)
                Debug.LogWarning($"{name} has no expression \"{expression}\"", this);
            return data;
        }

        private async Task<Sprite> Load(AssetReferenceSprite spriteRef, string expression)
        {
            if (!loadedSprites.TryGetValue(spriteRef, out var sprite))
            {
                sprite = await BBAssetManager.I.Load<Sprite>(spriteRef, assetGroup, $"\"{expression}\" expression of {name}");
                loadedSprites[spriteRef] = sprite;
            }
            return sprite;
        }

        private void Show(Sprite sprite)
        {
            image.sprite = sprite;
            image.enabled = true;
        }
    }
}
