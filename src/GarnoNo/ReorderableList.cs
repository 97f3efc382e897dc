/*
 * Serializable wrapper around a List, drawn as a reorderable list in the inspector. Concrete
 * subclasses close it over one element type so Unity can serialize the field.
 */
using System;
using System.Collections.Generic;

namespace GarnoNo
{
    [Serializable]
    public class ReorderableList<T>
    {
        public List<T> List = new List<T>();

        public T this[int index] => List[index];

        public List<T>.Enumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
