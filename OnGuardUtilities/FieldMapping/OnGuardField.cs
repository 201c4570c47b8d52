/*
 * Defines the cardholder field types a source field can map to and their constraints. Verify
 * compares a descriptor against the constraints of its target type.
 */
using System;
using System.Linq;

namespace OnGuardUtilities.FieldMapping
{
    public class OnGuardField
    {
        public enum FieldType
        {
            FirstName,
            MiddleName,
            LastName,
            SSNO,
            Address,
            City,
            State,
            Zip,
            Phone,
            OfficePhone,
            Email,
            Title,
            Department,
            Division,
            Location,
            Building,
            Floor,
            Extension,
            EmbossedNumber,
        }

        /// <summary>
        /// Only EmbossedNumber requires a numeric source.
        /// </summary>
        public static bool IsNumeric(FieldType type)
        {
            return (type == FieldType.EmbossedNumber);
        }

        /// <summary>
        /// Only SSNO requires a source whose values are unique.
        /// </summary>
        public static bool IsUnique(FieldType type)
        {
            return (type == FieldType.SSNO);
        }

        /// <summary>
        /// Maximum length per target type. Every defined enum value has a case, so the default of 0
        /// only applies to undefined values cast into the enum.
        /// </summary>
        public static long Max(FieldType type)
        {
            switch(type)
            {
                case FieldType.FirstName:
                case FieldType.LastName:
                    return 64;
                case FieldType.SSNO:
                    return 13;
                case FieldType.Address:
                case FieldType.Email:
                    return 80;
                case FieldType.City:
                    return 40;
                case FieldType.MiddleName:
                case FieldType.State:
                case FieldType.Title:
                case FieldType.Department:
                case FieldType.Division:
                case FieldType.Location:
                case FieldType.Building:
                    return 32;
                case FieldType.Zip:
                case FieldType.Phone:
                case FieldType.OfficePhone:
                    return 15;
                case FieldType.Floor:
                case FieldType.Extension:
                    return 8;
                case FieldType.EmbossedNumber:
                    return Int32.MaxValue;
                default:
                    return 0;
            }
        }

        public static void Verify(FieldType type, IFieldDescriptor descriptor)
        {
            bool isNotConvertible = IsNumeric(type) && !descriptor.IsNumeric;
            bool isNotUnique = IsUnique(type) && !descriptor.IsUnique;
            // A source that allows longer values than the target fails. For example, a City
            // descriptor with Max 50 exceeds 40, while Max 40 passes.
            bool hasInvalidValue = (Max(type) < descriptor.Max);

            // All three checks run before throwing, so the exception reports every failed
            // constraint at once.
            if(isNotConvertible || hasInvalidValue || isNotUnique)
            {
                throw new OnGuardFieldVerificationException(isNotConvertible, hasInvalidValue, isNotUnique);
            }
        }
    }
}
