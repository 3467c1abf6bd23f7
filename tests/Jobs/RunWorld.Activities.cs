/*
 * Builds the map scene's activity objects as the RogueMovement scene holds them.
 * PopulateActivities gives each activity state its own UI child, then builds the inventory and
 * consumables menus with hidden views and prefab pools. Last, it finds each state's view, closes
 * it and hands it its list pools. Ui makes RectTransform children, UiPrefab builds prefab-style
 * objects, and PrefabPool and ObjectPool point pools at those prefabs.
 */
using System;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using Galnefen;
using UnityEngine;

namespace Tests.Jobs
{
    /// <summary>
    /// The map scene's activity states with their views and pools, and the controller's inventory and consumables menus,
    /// as the RogueMovement scene holds them (UI objects on RectTransforms, list items from prefab pools).
    /// </summary>
    public abstract partial class RunWorld
    {
        /// <summary>
        /// ClosedView later finds these states with GetComponentInChildren, so each state must be
        /// added here before its view is looked up.
        /// </summary>
        static readonly Type[] activityStates =
        {
            typeof(RestState), typeof(ShopState), typeof(SmithState), typeof(NewRelicState), typeof(NewAbilityState),
            typeof(NewEnhancementState), typeof(OpenInventoryState), typeof(OpenConsumablesState),
        };

        partial void PopulateActivities(GameObject root)
        {
            // Each state gets a child named after its type, such as "ShopState", with the state
            // component added and filled two levels deep.
            foreach (Type state in activityStates)
                Fill(Ui<RectTransform>(root.transform, state.Name).gameObject.AddComponent(state), 2);

            map.inventory = Ui<InventoryMenuController>(root.transform, "Inventory");
            var view = map.inventory.view = Ui<InventoryMenuView>(map.inventory.transform, "InventoryView");
            Fill(view, 2);
            // The view starts hidden, the way the menu sits closed until opened.
            view.gameObject.SetActive(false);
            // Laid out apart: loadout left, new parts in the middle, sideboard right, trash below.
            view.strikeSlot = Target(view.transform, DragTargetType.Loadout);
            // At x -2000 the strike slot sits left of the loadout pool at -1000.
            view.strikeSlot.transform.localPosition = new Vector3(-2000, 0);
            // A null parent makes Target build a standalone prefab instead of a child named
            // "StrikeSlot".
            view.loadoutPool = PrefabPool(view, Target(null, DragTargetType.Loadout).gameObject, new Vector3(-1000, 0));
            view.sidePool = PrefabPool(view, Target(null, DragTargetType.Sideboard).gameObject, new Vector3(1000, 0));
            view.newPartPool = PrefabPool(view, Target(null, DragTargetType.NewAbility).gameObject, Vector3.zero);
            // Trash targets are of a fourth kind, which the code names nowhere.
            view.trashPool = PrefabPool(view, Target(null, (DragTargetType)3).gameObject, new Vector3(0, -1000));
            // The weapon part prefab carries a Draggable whose RectTransform is sized 100 by 100.
            view.weaponPool = PrefabPool(view, UiPrefab<WeaponPartView>(w => Size(w.gameObject.AddComponent<Draggable>())).gameObject, Vector3.zero);

            map.consumablesMenu = Ui<ConsumablesMenuController>(root.transform, "Consumables");
            var menu = map.consumablesMenu.view = Ui<ConsumablesMenuView>(map.consumablesMenu.transform, "ConsumablesView");
            Fill(menu, 2);
            menu.gameObject.SetActive(false);
            // These three prefabs differ only in targetType, which the setup action sets before
            // the [Cached] fields are filled.
            menu.inventoryPool = PrefabPool(menu, UiPrefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.Inventory).gameObject);
            menu.newConsumablePool = PrefabPool(menu, UiPrefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.NewConsumable).gameObject);
            menu.trashPool = PrefabPool(menu, UiPrefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.Trash).gameObject);
            menu.consumablePool = PrefabPool(menu, UiPrefab<ConsumableView>().gameObject);

            // The views of the activity states, closed until their state opens them; list items come from their pools.
            var shop = ClosedView<ShopState, ShopActivityView>(root);
            // The pool fields are set by their string names, so renaming those fields breaks these
            // lines.
            Set(shop, "purchasePanelPool", ObjectPool(shop, UiPrefab<PurchasePanelView>().gameObject));
            var smith = ClosedView<SmithState, SmithActivityView>(root);
            Set(smith, "smithPanelPool", ObjectPool(smith, UiPrefab<SmithPanelView>().gameObject));
            var relic = ClosedView<NewRelicState, RelicActivityView>(root);
            Set(relic, "chooseRelicViewPool", ObjectPool(relic, UiPrefab<ChooseRelicView>().gameObject));
            Set(relic, "minorRelicActivity", Activity(ActivityType.MinorRelic));
            Set(relic, "majorRelicActivity", Activity(ActivityType.MajorRelic));
            ClosedView<RestState, RestActivityView>(root);
            ClosedView<NewAbilityState, NewAbilityActivityView>(root);
            ClosedView<NewEnhancementState, NewEnhancementActivityView>(root);
        }

        /// <summary>
        /// Passing true also finds states on inactive objects. The state's "view" field is read and
        /// deactivated, and the view is returned for further setup.
        /// </summary>
        static TView ClosedView<TState, TView>(GameObject root) where TView : OpenCloseView
        {
            var view = Get<TView>(root.GetComponentInChildren<TState>(true), "view");
            view.gameObject.SetActive(false);
            return view;
        }

        static DraggableTarget Target(Transform parent, DragTargetType type)
        {
            // With a parent, the target becomes a child named "StrikeSlot"; without one, it
            // becomes a prefab of its own.
            var target = parent == null ? UiPrefab<DraggableTarget>() : Ui<DraggableTarget>(parent, "StrikeSlot");
            Fill(target, 2);
            target.targetType = type;
            // An empty lookup gives the target no slot sprites to resolve.
            target.slotLookup = new DraggableTarget.SlotNameSprite[0];
            return Size(target);
        }

        /// <summary>
        /// The cast assumes the component's transform is a RectTransform; on a plain Transform it
        /// throws.
        /// </summary>
        static T Size<T>(T component) where T : Component
        {
            ((RectTransform)component.transform).sizeDelta = new Vector2(100, 100);
            return component;
        }

        static global::PrefabPool PrefabPool(Component parent, GameObject prefab, Vector3 position = default)
        {
            // The pool is named from the prefab, e.g. "ConsumableDragTargetPool", so the three
            // consumable drag-target pools share one name.
            var pool = Ui<global::PrefabPool>(parent.transform, prefab.name + "Pool");
            pool.transform.localPosition = position;
            pool.prefab = prefab;
            return pool;
        }

        static ObjectPool ObjectPool(Component parent, GameObject prefab)
        {
            var pool = Ui<ObjectPool>(parent.transform, prefab.name + "Pool");
            Set(pool, "prefab", prefab);
            // With isSceneObject false, the pool treats its prefab as an asset rather than an
            // object already in the scene.
            Set(pool, "isSceneObject", false);
            return pool;
        }

        /// <summary>Builds as a prefab asset holds it: T on a root, its empty object fields filled with children holding those components.</summary>
        internal static T UiPrefab<T>(Action<T> setup = null) where T : Component => Prefab(() =>
        {
            // The root is named after the type and built with a RectTransform, as the UI code
            // expects.
            var component = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
            Fill(component, 2);
            // setup runs after Fill but before the cached lookups, so those lookups see what setup
            // changed.
            setup?.Invoke(component);
            // The editor fills [Cached] fields when the prefab is saved.
            foreach (var behaviour in component.GetComponentsInChildren<MonoBehaviour>(true))
                Galnefen.Attributes.CachedAttribute.Fill(behaviour);
            return component;
        });

        static T Ui<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            // An existing component is reused, so Ui<RectTransform> returns the RectTransform
            // created with the object rather than adding a second.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
