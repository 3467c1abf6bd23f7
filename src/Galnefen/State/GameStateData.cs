using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Galnefen.AssetManagement;
using Object = UnityEngine.Object;

namespace Galnefen.State
{
    /// <summary>
    /// A state written to and loaded from its save class TSave field by field: every public field
    /// of the save takes the public field or property of this state with the same name; names
    /// found on only one side are skipped.
    /// <br/>Nested states are written into a new save object of their GetSaveDataType and loaded
    /// back into the state already in the field when its type fits, else into a new one (of the
    /// save's GetGameStateType when the save names one). Assets are saved as their address and
    /// loaded back through the asset manager, in the field's [AssetGroup] if it has one. Lists and
    /// dictionaries are rebuilt item by item with the same rules; other values are copied
    /// (cloned when ICloneable).</br>
    /// </summary>
    public class GameStateData<TSave> : BaseGameStateData<TSave>
    {
        public override void WriteTo(TSave saveData)
        {
            foreach (var saveField in saveData.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var member = GameStateFields.Find(GetType(), saveField.Name);
                if (member == null)
                    continue;

                saveField.SetValue(saveData, GameStateFields.ToSave(GameStateFields.GetValue(member, this), saveField.FieldType));
            }
        }

        public override async Task LoadFrom(TSave saveData, GroupedAssetManager assetManager)
        {
            foreach (var saveField in saveData.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var member = GameStateFields.Find(GetType(), saveField.Name);
                if (member == null)
                    continue;

                var group = member.GetCustomAttribute<AssetGroupAttribute>()?.group;
                var current = GameStateFields.GetValue(member, this);
                var value = await GameStateFields.FromSave(saveField.GetValue(saveData), GameStateFields.GetType(member), current, group, assetManager);
                GameStateFields.SetValue(member, this, value);
            }
        }
    }

    /// <summary>
    /// A top-level state whose [AssetGroup] fields name groups of TGroup, the game's asset group
    /// enum.
    /// </summary>
    public class GameStateData<TSave, TGroup> : GameStateData<TSave> where TGroup : struct, Enum
    {
    }

    /// <summary>
    /// The value conversions GameStateData uses between state members and save fields.
    /// </summary>
    static class GameStateFields
    {
        public static MemberInfo Find(Type stateType, string name)
        {
            var field = stateType.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
                return field;

            var property = stateType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.CanRead ? property : null;
        }

        public static Type GetType(MemberInfo member) => member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;

        public static object GetValue(MemberInfo member, object state) => member is FieldInfo field ? field.GetValue(state) : ((PropertyInfo)member).GetValue(state);

        public static void SetValue(MemberInfo member, object state, object value)
        {
            if (member is FieldInfo field)
                field.SetValue(state, value);
            else
                ((PropertyInfo)member).GetSetMethod(true)?.Invoke(state, new[] { value });
        }

        public static object ToSave(object value, Type saveType)
        {
            switch (value)
            {
                case null:
                    return null;
                case IGameStateData state:
                    var save = Create(state.GetSaveDataType());
                    state.WriteTo(save);
                    return save;
                case Object asset:
                    return (asset as IAddressable)?.address;
                case string _:
                    return value;
                case IDictionary dictionary:
                    var saveDictionary = (IDictionary)Create(saveType);
                    var saveValueType = DictionaryValueType(saveType);
                    foreach (DictionaryEntry entry in dictionary)
                        saveDictionary.Add(entry.Key, ToSave(entry.Value, saveValueType));
                    return saveDictionary;
                case IEnumerable items:
                    var saveList = (IList)Create(saveType);
                    var saveItemType = ItemType(saveType);
                    foreach (var item in items)
                        saveList.Add(ToSave(item, saveItemType));
                    return saveList;
                case ICloneable cloneable:
                    return cloneable.Clone();
            }

            return saveType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, saveType);
        }

        public static async Task<object> FromSave(object save, Type stateType, object current, Enum group, GroupedAssetManager assetManager)
        {
            switch (save)
            {
                case null:
                    return null;
                case string address when typeof(Object).IsAssignableFrom(stateType):
                    return await assetManager.Load<Object>(address, group);
                case string _:
                    return save;
            }

            if (typeof(IGameStateData).IsAssignableFrom(stateType))
            {
                var type = save is ISaveData saveData ? saveData.GetGameStateType() : stateType;
                var state = current != null && current.GetType() == type ? (IGameStateData)current : (IGameStateData)Create(type);
                await state.LoadFrom(save, assetManager);
                return state;
            }

            switch (save)
            {
                case IDictionary saveDictionary:
                    var dictionary = (IDictionary)Create(current?.GetType() ?? stateType);
                    var valueType = DictionaryValueType(dictionary.GetType());
                    foreach (DictionaryEntry entry in saveDictionary)
                        dictionary.Add(entry.Key, await FromSave(entry.Value, valueType, null, group, assetManager));
                    return dictionary;
                case IEnumerable saveItems:
                    // Through the list's own Add, as VoList is only an IList<T>.
                    var list = Create(current?.GetType() ?? stateType);
                    var itemType = ItemType(list.GetType());
                    var add = list.GetType().GetMethod("Add", new[] { itemType });
                    foreach (var item in saveItems)
                        add.Invoke(list, new[] { await FromSave(item, itemType, null, group, assetManager) });
                    return list;
                case ICloneable cloneable:
                    return cloneable.Clone();
            }

            return stateType.IsInstanceOfType(save) ? save : Convert.ChangeType(save, stateType);
        }

        /// <summary>
        /// Uses the parameterless constructor, else one whose parameters all have defaults
        /// (Resource(int startAmount = 0, ...)).
        /// </summary>
        static object Create(Type type)
        {
            var constructor = type.GetConstructor(Type.EmptyTypes)
                ?? type.GetConstructors().First(c => c.GetParameters().All(p => p.IsOptional));
            return constructor.Invoke(constructor.GetParameters().Select(p => p.DefaultValue).ToArray());
        }

        static Type ItemType(Type collectionType)
        {
            if (collectionType.IsArray)
                return collectionType.GetElementType();
            return GenericInterface(collectionType, typeof(IEnumerable<>)).GetGenericArguments()[0];
        }

        static Type DictionaryValueType(Type dictionaryType) => GenericInterface(dictionaryType, typeof(IDictionary<,>)).GetGenericArguments()[1];

        static Type GenericInterface(Type type, Type definition) =>
            new[] { type }.Concat(type.GetInterfaces()).First(t => t.IsGenericType && t.GetGenericTypeDefinition() == definition);
    }
}
