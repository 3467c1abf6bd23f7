/*
 * Shows the details of either an armor set or a weapon part. SetArmor turns on the default tooltip
 * and armor display, while SetWeaponPart turns on the ability tooltip and spawns one ability tab.
 * The showTabs flag each of them sets decides whether Focus also focuses the tab group. Confirming
 * the close button, or pressing cancel while the close group is focused, raises onContinue for the
 * controller. Each frame, LateUpdate moves the centered group depending on whether a visible
 * tooltip is showing keywords.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Player;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;
using UnityEngine;
using Galnefen;
using Galnefen.Localization;
using UnityEngine.UI;
using UnityAsync;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player.Abilities;
using BeastBreaker.UI.ArmorSelection;

namespace BeastBreaker.UI {
	public class InspectEquipmentView : OpenCloseView {

		public Action onContinue;

		[Header("Right")]
		public PlayerAbilityDetailView abilityTooltipView;
		public DetailedTooltipView defaultTooltipView;
		public GameObject[] tabHints;

		[Header("Center")]
		public PrefabPool abilityTabPool;
		public EquippedArmorSetView armorView;

		[Header("Buttons")]
		public ToggleButton closeButton;

		[Header("Button Groups")]
		public ToggleButtonGroup closeButtonGroup;
		public ToggleButtonGroup tabGroup;
		public RectTransform centeredGroup;

		public Vector2 noKeywordOffset;
		public Vector2 keywordOffset;

		/// <summary>
		/// Written by SetArmor and SetWeaponPart and read by Focus, so a Set call has to come
		/// before Focus for the tab group to be handled correctly.
		/// </summary>
		bool showTabs = false;

		protected override void OnEnable()
		{
			base.OnEnable();

			closeButton.onConfirm += OnClose;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			closeButton.onConfirm -= OnClose;
		}

		void Update()
		{
			// override because its canceling its own state
			if (closeButtonGroup.isFocused && GalnefenInput.I.IsCancelButtonDown("Default")) {
				OnClose();
			}
		}

		void LateUpdate()
		{
			// keywordOffset applies when either active tooltip shows keywords; if neither does,
			// including when both are hidden, noKeywordOffset is used.
			if ((abilityTooltipView.gameObject.activeInHierarchy && abilityTooltipView.isShowingKeywords)
			|| (defaultTooltipView.gameObject.activeInHierarchy && defaultTooltipView.isShowingKeywords)) {
				centeredGroup.anchoredPosition = keywordOffset;
			} else {
				centeredGroup.anchoredPosition = noKeywordOffset;
			}
		}

		/// <summary>
		/// Waits one update before each rebuild, first for the ability tooltip's parent and then
		/// for the default tooltip's parent. Because the method is async void, callers do not wait
		/// for these rebuilds.
		/// </summary>
		public override async void OnOpenFinish()
		{
			// Hack force layout because its silly
			await Await.NextUpdate();
			LayoutRebuilder.ForceRebuildLayoutImmediate(abilityTooltipView.transform.parent as RectTransform);
			await Await.NextUpdate();
			LayoutRebuilder.ForceRebuildLayoutImmediate(defaultTooltipView.transform.parent as RectTransform);
		}

		public async void SetArmor(LegacyArmorSetData equipment, bool isUpgraded)
		{
			ArmorSetDataInstance data = new ArmorSetDataInstance {
				data = equipment,
				isUpgraded = isUpgraded
			};

			abilityTooltipView.gameObject.SetActive(false);
			defaultTooltipView.gameObject.SetActive(true);
			armorView.gameObject.SetActive(true);

			// Clears any tab left over from an earlier weapon part, so an armor set shows no tabs.
			abilityTabPool.DespawnAll();

			defaultTooltipView.Show(data.GetTooltipDetail());
			armorView.Show(data);

			showTabs = false;

			foreach (var each in tabHints) {
				each.SetActive(false);
			}
		}

		public async void SetWeaponPart(WeaponPart weaponPart)
		{
			abilityTooltipView.gameObject.SetActive(true);
			defaultTooltipView.gameObject.SetActive(false);
			armorView.gameObject.SetActive(false);

			abilityTabPool.DespawnAll();

			abilityTooltipView.SetData(weaponPart.ability);

			// Only one tab is spawned, for the part's ability. Selecting it sends that ability
			// back to the tooltip through OnSelectTab.
			var tab = abilityTabPool.Spawn<InspectAbilityTabView>();
			tab.ShowAbility(weaponPart.ability);
			tab.onSelect = OnSelectTab;

			showTabs = true;

			foreach (var each in tabHints) {
				each.SetActive(false);
			}
		}

		public async Task Focus()
		{
			// The focus checks below only log an error; the close group is focused either way.
			await Await.NextUpdate();

			if (ToggleButtonGroup.IsAnythingFocused("Default")) {
				Debug.LogError($"Need to focus on {name}, but {ToggleButtonGroup.GetFocusedGroup("Default")} is already focused. Be sure to unfocus any 'Default' and 'Category' ToggleButtonGroups before showing an overlay.");
			}
			if (ToggleButtonGroup.IsAnythingFocused("Category")) {
				Debug.LogError($"Need to focus on {name}, but {ToggleButtonGroup.GetFocusedGroup("Category")} is already focused. Be sure to unfocus any 'Default' and 'Category' ToggleButtonGroups before showing an overlay.");
			}

			closeButtonGroup.Focus(null);

			if (showTabs) {
				tabGroup.Focus(null);
			}
		}

		public void LoseFocus()
		{
			// Both groups are released even when the tab group was never focused.
			closeButtonGroup.LoseFocus(true);
			tabGroup.LoseFocus(true);
		}

		void OnSelectTab(Ability ability)
		{
			abilityTooltipView.SetData(ability);
		}

		void OnClose()
		{
			// Does nothing if no listener is subscribed.
			onContinue?.Invoke();
		}
	}
}
