// Stand-in for SuperSocket (SuperSocket.Common): the two extension helpers the program uses,
// CloneRange (copy part of a list into a new array) and GetValue (typed read of a session item).
using System;
using System.Collections.Generic;

namespace SuperSocket.Common
{
    public static class ArrayExtension
    {
        public static T[] CloneRange<T>(this IList<T> source, int offset, int length)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (offset < 0 || length < 0 || offset + length > source.Count)
                throw new ArgumentOutOfRangeException("length");

            var target = new T[length];
            var array = source as T[];
            if (array != null)
            {
                Array.Copy(array, offset, target, 0, length);
                return target;
            }
            for (int i = 0; i < length; i++)
            {
                target[i] = source[offset + i];
            }
            return target;
        }
    }

    public static class DictionaryExtension
    {
        public static T GetValue<T>(this IDictionary<object, object> dictionary, object key)
        {
            object value;
            if (dictionary == null || key == null || !dictionary.TryGetValue(key, out value) || !(value is T))
                return default(T);
            return (T)value;
        }
    }
}
