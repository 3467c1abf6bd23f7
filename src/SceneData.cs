/*
 * Carries arbitrary objects between scenes, fetched later by type, with nested SceneData values
 * flattened into one list.
 */
using BeastBreaker.Data;
using Galnefen;
using System.Collections.Generic;

namespace BeastBreaker
{
    public class SceneData
    {
        public SceneID previousScene;

        private List<object> data;
        
        public SceneData(params object[] data)
        {
            this.data = new List<object>();
            foreach (var datum in data)
            {
                AddData(datum);
            }
        }

        public void AddData(object data)
        {
            // Nested SceneData is unpacked recursively rather than stored, so GetData never
            // returns a SceneData, and the inner previousScene is dropped.
            SceneData subData = data as SceneData;
            if (subData != null)
            {
                foreach (var datum in subData.data)
                {
                    AddData(datum);
                }
            }
            else
            {
                this.data.Add(data);
            }
        }

        /// <summary>
        /// Returns the first stored object of type T in insertion order, or default(T) if none; a
        /// null entry never matches, since "is" fails on null.
        /// </summary>
        public T GetData<T>()
        {
            foreach (var dat in data)
            {
                if (dat is T dat2)
                {
                    return dat2;
                }
            }

            return default(T);
        }
    }
}
