/*
 * Toggles a battle debug panel from a bound input action. The first press instantiates the view
 * controller prefab as a child and hands it a fixed list of tools that are all built around that
 * controller. The next press destroys the panel through Dismiss. The key's handler is attached
 * once in Awake, while OnEnable and OnDisable only switch the action on and off.
 */
using BeastBreaker.DebugTools.Tools;
using UnityEngine;
using UnityEngine.InputSystem;

namespace BeastBreaker.DebugTools
{
    public class BattleDebugTools : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so with several instances it refers to whichever one woke last; other
        /// code can use it to call Dismiss.
        /// </summary>
        public static BattleDebugTools I;

        [SerializeField] 
        private DebugToolViewController viewControllerPrefab;
        [SerializeField]
        private InputAction debugKey;
        
        /// <summary>
        /// Null while the panel is closed; this null check alone decides whether a key press opens
        /// or closes the panel.
        /// </summary>
        private DebugToolViewController viewController;

        private void Awake()
        {
            I = this;
            debugKey.performed += OnKeyPressed;
        }

        private void OnEnable()
        {
            debugKey.Enable();
        }

        private void OnDisable()
        {
            debugKey.Disable();
        }

        private void OnKeyPressed(InputAction.CallbackContext context)
        {
            if (viewController == null)
            {
                viewController = Instantiate(viewControllerPrefab, transform, false);
                var defaults = new DebugTool[]
                {          
                    new InstantWin(viewController),
                    new MoveAvatar(viewController),
                    new SetAvatarHealth(viewController),
                    new SetAvatarCharge(viewController),
                    new SetAvatarBlock(viewController),
                    new SetAvatarActions(viewController),
                    new SetAvatarAmmo(viewController),
                    new SetAvatarEssence(viewController),

                    new AddAvatarStatusEffect(viewController),
                    
                    new KillBeastTile(viewController),
                    new SetBeastCondition(viewController),
                    new SetBeastTileHealth(viewController),
                    new SetBeastRampage(viewController),

                    new SetNextAnimation(viewController),
                    new SetFrameRate(viewController),

                    new ToggleAttackZoneVisibility(viewController),
                    
                    new ResetCompanions(viewController),
                    
                    new BeastBreaker.Battle.DebugTools.ReturnHome(viewController)
                };
                viewController.Initialize(defaults);
            }
            else
            {
                Dismiss();
            }
        }

        public void Dismiss()
        {
            if (viewController == null)
                return;
            Destroy(viewController.gameObject);
            // Destroy only takes effect at the end of the frame, so clearing the field here makes
            // the panel count as closed at once.
            viewController = null;
        }
    }
}
