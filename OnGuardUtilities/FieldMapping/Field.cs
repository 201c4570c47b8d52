/*
 * Lets callers read and write a value through one ID and object-typed delegates. The generic
 * Field<O, T> turns typed lambdas into these delegates by casting the target and the value on each
 * call.
 */
using System;

namespace OnGuardUtilities.FieldMapping
{
    /// <summary>
    /// Pairs a rule ID with untyped getter and setter delegates. Either delegate may be null, and
    /// calling that side then throws NullReferenceException.
    /// </summary>
    public class Field
    {
        private Action<object, object> _setField;
        private Func<object, object> _getField;

        public Field(int id, Action<object, object> set, Func<object, object> get)
        {
            ID = id;
            _setField = set;
            _getField = get;
        }

        public Field(int id, Action<object, object> set) : this(id, set, null) 
        {
        }

        public Field(int id, Func<object, object> get) : this(id, null, get) 
        {
        }

        public int ID { get; protected set; }

        public object GetValue(object obj)
        {
            return _getField((obj));
        }

        public void SetValue(object obj, object value)
        {
            _setField(obj, value);
        }
    }

    public partial class Field<O, T> : Field
    {
        public Field(int id, Action<O, T> set) : this(id, set, null)
        {
        }

        public Field(int id, Func<O, T> get) : this(id, null, get)
        {
        }

        /// <summary>
        /// The casts run at call time, so a target that is not an O, or a value that is not a T,
        /// throws InvalidCastException. A null value for a value-type T throws
        /// NullReferenceException.
        /// </summary>
        public Field(int id, Action<O, T> set, Func<O, T> get)
            : base(id, set == null ? (Action<object, object>)null : (o, v) => set((O)o, (T)v), get == null ? (Func<object, object>)null : o => get((O)o))
        {
        }
    }
}
