/*
 * Maps integer rule keys to Field objects and forwards reads and writes on a source object to the
 * mapped Field.
 */
using System;
using System.Collections.Generic;

namespace OnGuardUtilities.FieldMapping
{
    public class FieldMap
    {
        public FieldMap()
        {
            MappingRules = new Dictionary<int, Field>();
        }

        public Dictionary<int, Field> MappingRules { get; protected set; }

        public void AddFieldMapping(int rule, Field field)
        {
            // Dictionary.Add throws ArgumentException if the rule is already mapped.
            MappingRules.Add(rule, field);
        }

        public void Clear()
        {
            MappingRules.Clear();
        }

        public object GetValue(int rule, object obj)
        {
            Field field;

            // An unmapped rule returns null instead of throwing.
            if(MappingRules.TryGetValue(rule, out field))
            {
                return field.GetValue(obj);
            }

            return null;
        }

        public T GetValue<T>(int rule, object obj)
        {
            object o = GetValue(rule, obj);

            try
            {
                // A null value, including an unmapped rule, gives default(T); any conversion
                // failure is rethrown as FormatException with the original as inner exception.
                return (o == null) ? default(T) : (T)Convert.ChangeType(o, typeof(T));
            }
            catch(Exception e)
            {
                throw new FormatException(e.Message, e);
            }
        }

        public void SetValue(int rule, object obj, object value)
        {
            Field field;

            // Writes to an unmapped rule are silently ignored.
            if (MappingRules.TryGetValue(rule, out field))
            {
                field.SetValue(obj, value);
            }
        }
    }
}
