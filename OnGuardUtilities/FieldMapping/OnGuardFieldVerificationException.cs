/*
 * Carries which of the three constraint checks failed in OnGuardField.Verify.
 */
using System;

namespace OnGuardUtilities.FieldMapping
{
    public class OnGuardFieldVerificationException : Exception
    {
        /// <summary>
        /// The flags are independent, so more than one can be true at a time.
        /// </summary>
        public OnGuardFieldVerificationException(bool notConvertible, bool invalidValue, bool notUnique)
        {
            IsNotConvertible = notConvertible;
            HasInvalidValue = invalidValue;
            IsNotUnique = notUnique;
        }

        public bool IsNotConvertible { get; protected set; }

        public bool HasInvalidValue { get; protected set; }

        public bool IsNotUnique { get; protected set; }
    }
}
