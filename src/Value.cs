/*
 * Holds one mutable value and raises onChanged with the new and old values on every assignment to
 * value, even when the value stays the same. SetWithoutEvent changes the value without raising the
 * event. Equals, GetHashCode and == compare the held values rather than the references, and the
 * class converts implicitly to T.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
	public class Value<T> : IEquatable<Value<T>>
	{
		public delegate void ValueChangedDelegate(T newValue, T oldValue);

		private T _value;
		public event ValueChangedDelegate onChanged;

		public T value
		{
			get { return _value; }
			set
			{
				// The old value is saved before it is overwritten, so handlers receive both
				// values.
				T cachedRef = _value;
				_value = value;
				onChanged?.Invoke(_value, cachedRef);
			}
		}

		public Value()
		{
			_value = default(T);
		}

		public Value(T value)
		{
			_value = value;
		}

		public void SetWithoutEvent(T val)
		{
			_value = val;
		}

		public static implicit operator T(Value<T> val)
		{
			// Converting a null Value throws NullReferenceException, because this reads a field of
			// val.
			return val._value;
		}

		public bool Equals(Value<T> other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return EqualityComparer<T>.Default.Equals(_value, other._value);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Only objects of the same runtime type can be equal, so a subclass never equals its
			// base class.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((Value<T>) obj);
		}

		public override int GetHashCode()
		{
			// The hash changes with the held value, so changing the value while the object is a
			// dictionary key or set member means it can no longer be found there.
			return EqualityComparer<T>.Default.GetHashCode(_value);
		}

		public static bool operator ==(Value<T> lhs, Value<T> rhs)
		{
			// Two null references compare as equal here, because a null left side equals only a
			// null right side.
			return ReferenceEquals(lhs, null) ? ReferenceEquals(rhs, null) : lhs.Equals(rhs);
		}

		public static bool operator !=(Value<T> lhs, Value<T> rhs)
		{
			return !(lhs == rhs);
		}
	}
}
