/*
 * Base for unlock screens. Resolve runs the sequence: hide, await SetData, play the display sound,
 * drop focus in the Default and Category button groups, open, focus, an optional secondary reveal,
 * wait for confirm on the close button, close, lose focus. Subclasses override SetData, Focus,
 * LoseFocus, WaitUntilFinishedViewing, and SecondaryReveal together with hasSecondaryReveal; the
 * base versions do nothing, except the wait.
 */
namespace BeastBreaker.UI
{
    using System;
    using System.Threading.Tasks;
    using UnityEngine;
    using Galnefen;

    public class GenericUnlockView : OpenCloseView
    {
        protected virtual bool hasSecondaryReveal => false;

        public Action onContinue;

        public ToggleButton closeButton;

        public GameObject particlePrefab;

        [FMODUnity.EventRef] public string displaySound;

        protected override void Awake()
        {
            base.Awake();

            // Awake needs a Canvas component on this object and reads Camera.main once.
            GetComponent<Canvas>().worldCamera = Camera.main;
        }

        public async Task Resolve(string passthroughData)
        {
            // Hidden first, so nothing is shown while SetData awaits its loads.
            gameObject.SetActive(false);

            await SetData(passthroughData);

            if (!string.IsNullOrEmpty(displaySound)) SoundController.I.PlayOneShot(displaySound);

            ToggleButtonGroup.LoseFocusAll("Default");
            ToggleButtonGroup.LoseFocusAll("Category");

            await Open();

            Focus();

            if (hasSecondaryReveal)
            {
                await SecondaryReveal();
            }

            await WaitUntilFinishedViewing();

            await Close();

            LoseFocus();
        }

        public override void OnOpenStart()
        {
            if (particlePrefab != null)
            {
                Instantiate(particlePrefab);
            }
        }

        public virtual void Focus()
        {

        }

        public virtual void LoseFocus()
        {

        }

        public virtual async Task SetData(string data)
        {

        }

        public virtual async Task SecondaryReveal()
        {

        }

        protected virtual async Task WaitUntilFinishedViewing()
        {
            await GalnefenInput.I.WaitForConfirm(closeButton);
        }
    }
}
