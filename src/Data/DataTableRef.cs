/*
 * Pairs a table asset with a row id so that row can be fetched later, cast to the requested row
 * type.
 */
using System;
using DefaultNamespace;
using UnityEngine;

namespace Data
{
	[Serializable]
	public class DataTableRef
	{
		public DataTableBase table;
		public string        id;
		public bool          isValid => table && !string.IsNullOrEmpty(id);

		public T Get<T>() where T : DataTableRow
		{
			return table.GetRow(id) as T;
		}
		
	}
}
