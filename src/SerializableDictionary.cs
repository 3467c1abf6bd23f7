using System.Runtime.Serialization;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A serializable dictionary for Unity to use.
/// 
/// If TValue is UnityEngine.Object we use TKey as is as serializable data.
/// 
/// If not, we instead have to store TValue in a "storage" class that's serializable.
/// That's what the Storage class does.
/// </summary>
/// <typeparam name="TKey">The key type.</typeparam>
/// <typeparam name="TValue">The value type.</typeparam>
/// <typeparam name="TValueStorage">The serializable value storage.</typeparam>
[System.Serializable]
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> :
	Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	/// <summary>
	/// Unity cannot serialize a Dictionary, so contents round-trip through these parallel arrays.
	/// </summary>
	[SerializeField]
	private TKey[] m_keys;
	[SerializeField]
	private TValueStorage[] m_values;

	protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
	protected abstract TValue GetValue(TValueStorage[] storage, int i);

	public SerializableDictionaryBase() : base() { }
	/// <summary>
	/// Pre-sizes to the source count; later duplicate keys overwrite earlier ones instead of
	/// throwing.
	/// </summary>
	public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) :
		base(dict.Count)
	{
		foreach (KeyValuePair<TKey, TValue> kvp in dict)
			this[kvp.Key] = kvp.Value;
	}

	protected SerializableDictionaryBase(
		SerializationInfo info,
		StreamingContext context) :
		base(info, context)
	{
	}

	/// <summary>
	/// Replaces all contents; a null dict throws after this dictionary has already been cleared.
	/// </summary>
	public void CopyFrom(IDictionary<TKey, TValue> dict)
	{
		this.Clear();

		foreach (KeyValuePair<TKey, TValue> kvp in dict)
			this[kvp.Key] = kvp.Value;
	}

	/// <summary>
	/// Rebuilds only when both arrays exist with equal lengths; otherwise the current contents
	/// stay. The arrays are dropped afterwards to free them until the next save.
	/// </summary>
	public void OnAfterDeserialize()
	{
		if (m_keys != null
			&& m_values != null
			&& m_keys.Length == m_values.Length)
		{
			this.Clear();
			int n = m_keys.Length;
			for (int i = 0; i < n; ++i)
				this[m_keys[i]] = GetValue(m_values, i);

			m_keys = null;
			m_values = null;
		}
	}

	/// <summary>
	/// Array order follows dictionary enumeration order, which is not guaranteed stable.
	/// </summary>
	public void OnBeforeSerialize()
	{
		int n = this.Count;
		m_keys = new TKey[n];
		m_values = new TValueStorage[n];

		int i = 0;
		foreach (KeyValuePair<TKey, TValue> kvp in this)
		{
			m_keys[i] = kvp.Key;
			SetValue(m_values, i, kvp.Value);
			++i;
		}
	}
}

/// <summary>
/// A serializable dictionary for Unity.
/// 
/// Use that one if TValue is a UnityEngine.Object.
/// </summary>
/// <typeparam name="TKey">The key type.</typeparam>
/// <typeparam name="TValue">The value type.</typeparam>
public class SerializableDictionary<TKey, TValue> :
	SerializableDictionaryBase<TKey, TValue, TValue>
{
	public SerializableDictionary() : base() { }
	public SerializableDictionary(IDictionary<TKey, TValue> dict)
		: base(dict) { }

	protected SerializableDictionary(
		SerializationInfo info,
		StreamingContext context) :
		base(info, context)
	{
	}

	protected override TValue GetValue(TValue[] storage, int i)
	{
		return storage[i];
	}

	protected override void SetValue(TValue[] storage, int i, TValue value)
	{
		storage[i] = value;
	}
}

public static class SerializableDictionary
{
	/// <summary>
	/// Serializable class used to store some other type T.
	/// 
	/// Required because Unity doesn't support serialization of some things (UnityEngine.Object derived classes
	/// are the exception).
	/// 
	/// Unity does support serializaiton of arrays and List<> so we store the value inside a type supported by Unity.
	/// </summary>
	/// <typeparam name="T">The type we want to serialize.</typeparam>
	public class Storage<T>
	{
		public T data;
	}
}

/// <summary>
/// A serializable dictionary for Unity.
/// Use that one if TValue is not a UnityEngine.Object-derived class.
/// </summary>
/// <typeparam name="TKey">The key type.</typeparam>
/// <typeparam name="TValue">The value type.</typeparam>
/// <typeparam name="TValueStorage">
/// A Storage-derived type to hold the type we really want.
/// </typeparam>
public class SerializableDictionary<TKey, TValue, TValueStorage> :
	SerializableDictionaryBase<TKey, TValue, TValueStorage>
	where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
	public SerializableDictionary() : base() { }
	public SerializableDictionary(IDictionary<TKey, TValue> dict)
		: base(dict) { }

	protected SerializableDictionary(
		SerializationInfo info,
		StreamingContext context) :
		base(info, context)
	{
	}

	protected override TValue GetValue(TValueStorage[] storage, int i)
	{
		return storage[i].data;
	}

	protected override void SetValue(TValueStorage[] storage, int i, TValue value)
	{
		// A fresh wrapper per slot, since the array arrives with null elements.
		storage[i] = new TValueStorage();
		storage[i].data = value;
	}
}
