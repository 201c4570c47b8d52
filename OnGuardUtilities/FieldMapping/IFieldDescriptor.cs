/*
 * Describes the source field's type, uniqueness and length limit, which OnGuardField.Verify
 * checks.
 */
namespace OnGuardUtilities.FieldMapping
{
    public interface IFieldDescriptor
    {
        Field Field { get; }

        bool IsNumeric { get; }

        bool IsUnique { get; }

        long Max { get; }
    }
}
