/*
 * Defines a sample row type with integer, float, Unity vector, string, sprite and nested
 * serializable fields. It also defines a table asset that stores such rows through the generic
 * data table.
 */
using DefaultNamespace;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BeastBreaker.Data;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DefaultNamespace.Testing
{
    [System.Serializable]
    public class Nested
    {
        public int number;
        public string str;
    }
    
    [System.Serializable]
    public class TestData : DataTableRow
    {
        public int intVal;
        public float floatVal;
        public Vector2 vec2Val;
        public Vector3 vec3Val;
        public string strVal;
        public Sprite sprite;
        public Nested nested;

        public override string ToString()
        {
            // The nested field is left out of this text.
            return $"{id}: {intVal} | {floatVal} | {vec2Val} | {vec3Val} | {strVal} | {sprite}";
        }
    }
    
    [CreateAssetMenu(menuName = "Galnefen/Test Data Table")]
    public class TestDataTable : DataTable<TestData>
    {
    }
}
