/*
 * Enumerations used by code-annotation attributes, three of them flag sets whose members combine
 * bitwise.
 */
using System;


// ReSharper disable InconsistentNaming

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Properties
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,

        Read = 1,

        ModifyExistingContent = 2,

        /// <summary>
        /// 6 is the ModifyExistingContent bit (2) plus bit 4.
        /// </summary>
        UpdatedContent = 6
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines 1, 2 and 4 into 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        Access = 1,

        Assign = 2,

        InstantiatedWithFixedConstructorSignature = 4,

        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,

        Itself = 1,

        Members = 2,

        /// <summary>
        /// Itself plus Members gives 3.
        /// </summary>
        WithMembers = Itself | Members
    }
}
