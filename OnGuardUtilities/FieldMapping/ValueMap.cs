/*
 * Translates values from one type to another through a dictionary; unmapped inputs yield
 * default(T) rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnGuardUtilities.FieldMapping
{
    public class ValueMap<F, T>
    {
        public ValueMap()
        {
            MappingRules = new Dictionary<F, T>();
        }

        /// <summary>
        /// The comparer controls key matching, for example StringComparer.OrdinalIgnoreCase for
        /// case-insensitive lookups.
        /// </summary>
        public ValueMap(IEqualityComparer<F> comparer)
        {
            MappingRules = new Dictionary<F, T>(comparer);
        }

        public Dictionary<F, T> MappingRules { get; set; }

        /// <summary>
        /// Throws ArgumentException when the key is already mapped.
        /// </summary>
        public void AddValueMapping(F from, T to)
        {
            MappingRules.Add(from, to);
        }

        public void Clear()
        {
            MappingRules.Clear();
        }

        /// <summary>
        /// A missing key returns default(T), which cannot be told apart from a key explicitly
        /// mapped to default(T).
        /// </summary>
        public T GetValue(F from)
        {
            T to;

            if (MappingRules.TryGetValue(from, out to))
            {
                return to;
            }

            return default(T);
        }

        /// <summary>
        /// Translates each input and keeps only results that differ from default(T), so the output
        /// can be shorter than the input. With mappings {a→1, b→0} for int, input [a, b, c] gives
        /// [1]. A null array throws NullReferenceException.
        /// </summary>
        public T[] GetValue(F[] from)
        {
            List<T> values = new List<T>();

            T value;
            foreach (F f in from)
            {
                value = GetValue(f);
                if (!Object.Equals(value, default(T)))
                {
                    values.Add(value);
                }
            }

            return values.ToArray();
        }
    }
}
