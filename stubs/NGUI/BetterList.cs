// Stand-in for NGUI's BetterList: a list whose array (buffer) and count (size) the caller may use directly.
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	/// <summary>The items, in buffer[0 .. size-1]; may be longer than size, or null while empty.</summary>
	public T[] buffer;

	/// <summary>How many items the list holds.</summary>
	public int size;

	/// <summary>The same as size.</summary>
	public int Count { get { return size; } }

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
			Array.Resize(ref buffer, Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	/// <summary>Empties the list (the buffer stays).</summary>
	public void Clear()
	{
		if (buffer != null)
			Array.Clear(buffer, 0, size);
		size = 0;
	}

	public bool Contains(T item)
	{
		return IndexOf(item) >= 0;
	}

	int IndexOf(T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < size; i++)
		{
			if (comparer.Equals(buffer[i], item))
				return i;
		}
		return -1;
	}

	/// <summary>Removes the first item equal to this one; false if there is none.</summary>
	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0)
			return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size)
			throw new ArgumentOutOfRangeException(nameof(index));
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	/// <summary>Removes and answers the last item (the default value when empty).</summary>
	public T Pop()
	{
		if (size == 0)
			return default(T);
		T item = buffer[--size];
		buffer[size] = default(T);
		return item;
	}

	/// <summary>Sorts in place; items that compare equal keep their order.</summary>
	public void Sort(Comparison<T> comparer)
	{
		for (int i = 1; i < size; i++)
		{
			T item = buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(buffer[j], item) > 0)
			{
				buffer[j + 1] = buffer[j];
				j--;
			}
			buffer[j + 1] = item;
		}
	}

	public T[] ToArray()
	{
		T[] items = new T[size];
		if (size > 0)
			Array.Copy(buffer, items, size);
		return items;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; i++)
			yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
