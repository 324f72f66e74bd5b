using System;

namespace Chartplanner.Annotations
{
    /// <summary>
    /// Itself and Default share the value 1, so they cannot be told apart at runtime.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        /// Members of entity marked with attribute are considered used.
        Members = 2,
        /// Entity marked with attribute and all its members considered used.
        WithMembers = Itself | Members
    }


    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines values 1, 2 and 4, which is 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// Only entity marked with attribute considered used.
        Access = 1,
        /// Indicates implicit assignment to a member.
        Assign = 2,
        /// 
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        ///  That means any unused constructor parameters won't be reported as such.
        /// 
        InstantiatedWithFixedConstructorSignature = 4,
        /// Indicates implicit instantiation of a type.
        InstantiatedNoFixedConstructorSignature = 8,
    }
}
