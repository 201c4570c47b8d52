/*
 * Builds a field map keyed by OnGuardField.FieldType, checking each mapping against that type's
 * constraints before storing it.
 */
using CommonUtilities.PanelConfig;


namespace OnGuardUtilities.FieldMapping
{
    public class OnGuardFieldMap : FieldMap
    {
        public void VerifyFieldMapping(OnGuardField.FieldType type, IFieldDescriptor descriptor)
        {
            OnGuardField.Verify(type, descriptor);
        }

        public void AddFieldMapping(OnGuardField.FieldType type, IFieldDescriptor descriptor, bool force = false)
        {
            try
            {
                VerifyFieldMapping(type, descriptor);
            }
            catch(OnGuardFieldVerificationException e)
            {
                // With force set, numeric and length failures are tolerated and the mapping is
                // still added, but a uniqueness failure is always rethrown. For example, force
                // with only HasInvalidValue true continues, while force with IsNotUnique true
                // throws.
                if (!(force && !e.IsNotUnique))
                {
                    throw e;
                }
            }
            // Stored under the enum's integer value, which the typed GetValue below converts back.
            AddFieldMapping((int)type, descriptor.Field);
        }

        public T GetValue<T>(OnGuardField.FieldType type, object obj)
        {
            return GetValue<T>((int)type, obj);
        }
    }
}
