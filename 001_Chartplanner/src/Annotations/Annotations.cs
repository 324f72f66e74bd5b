using System;

namespace Chartplanner.Annotations {
    /// <summary>
    ///   When applied to a target attribute, specifies a requirement for any type marked
    ///   with the target attribute to implement or inherit specific type or types.
    /// </summary>
    /// <example>
    ///   <code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement    
    /// public class ComponentAttribute : Attribute { }    
    /// [Component] // ComponentAttribute requires implementing IComponent interface    
    /// public class MyComponent : IComponent { }
    ///   </code>
    /// </example>
    [BaseTypeRequired(typeof(Attribute))]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class BaseTypeRequiredAttribute : Attribute {
        /// <summary>
        /// Because this class carries [BaseTypeRequired(typeof(Attribute))], any type marked with
        /// it must be an attribute class. baseType is the type that classes marked with the target
        /// attribute must derive from or implement.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType) {
            BaseType = baseType;
        }

        /// <summary>
        /// The private setter fixes the value at construction; NotNull is only a hint to the
        /// analyser.
        /// </summary>
        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    ///   Indicates that the value of the marked element can be formatted as a composite format
    ///   string in the way <c>String.Format(IFormatProvider, String, Object[])</c> does.
    ///   It is supposed that the marked element has the 'System.String' type.
    /// </summary>
    /// <example>
    ///   <code>
    /// void LogUserAction(String message, params Object[] vals)    
    /// {    
    ///    var text = String.Format(message, vals);  // Warning: The parameter should be annotated with [StringFormatMethod("message")]
    /// }
    ///   </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class StringFormatMethodAttribute : Attribute {
        /// <param name="formatParameterName">
        ///   Specifies which parameter of an annotated method
        ///   should be treated as a format string
        /// </param>
        public StringFormatMethodAttribute(string formatParameterName) {
            // Holds the name of the parameter, not its value. It should match a parameter of the
            // annotated constructor or method.
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Fixed at construction through the private setter.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    ///   Indicates to resharper, that this parameter is expected to be a String, that will be used
    ///   as the name of another member marked with <see cref="InvokerParameterNameAttribute"/>
    ///   or, if the target member is a property, it's backer field
    /// </summary>
    /// <example>
    ///   <code>
    /// string GetText([InvokerParameterName]string resourceName, string defaultValue = "")//resharper will warn, if parameter is not a compile-time constant
    /// {    
    ///   return GetResource(resourceName); //not warning 
    /// }
    ///   </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public sealed class InvokerParameterNameAttribute : Attribute {}

    /// <summary>
    ///   Indicates that the marked (typically string) element is localizable or not.
    /// </summary>
    /// <example>
    ///   <code>
    /// [Localizable(false)]    
    /// public String Url    
    /// {   
    ///   get { return _url; }    
    ///   set { _url= value; }    
    /// }
    ///   </code>
    /// </example>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LocalizationRequiredAttribute : Attribute {
        /// <summary>
        /// Using the attribute without an argument means localisation is required.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) {
        }

        /// <summary>
        /// Pass false to state that the marked element is not to be localised.
        /// </summary>
        public LocalizationRequiredAttribute(bool required) {
            Required = required;
        }

        /// <summary>
        /// Read only by the analyser; nothing in this file consults it at run time.
        /// </summary>
        public bool Required { get; private set; }
    }

    /// <summary>
    ///   Indicates that the method does not make any observable state changes.
    ///   Attribute usage is analysed in several places:
    ///   highlighting the expression as side-effect free
    ///   marking method as candidate for making it [Pure]
    ///   callers of the method can omit method call result evaluation, if they are not using the result. 
    ///   if method result is not used, but method is annotated with [Pure] then warning will be produced on the method name token
    /// </summary>
    /// <example>
    ///   <code>
    /// [Pure]    
    /// int Test() { return 2; }    
    /// void UseTest()    
    /// {    
    ///    Test(); // Waring: return result of method should be used
    /// }
    ///   </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class PureAttribute : Attribute {
    }

    /// <summary>
    ///   Indicates that the marked parameter should be evaluated immediately (during method execution, not after).
    ///   This is usable in cases when arguments query some external state and therefore 
    ///   it is important to execute queries before making and external state modification
    /// </summary>
    /// <example>
    /// <code>
    /// UpdateItem(InstantHandle&lt;Item> item)
    /// {   
    ///   _state.SaveLocal(item);   
    ///   _state.DeleteFirst();  // Warning: Deleted item can be the one passed to UpdateItem
    /// }
    /// UpdateItem(_state.GetFirst());  // Warning: GetFirst() can be evaluated after
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    public sealed class InstantHandleAttribute : Attribute {
    }

    /// <summary>
    /// Like the other ASP MVC markers here, this carries no data; only its presence on a parameter
    /// matters. AllowMultiple and Inherited keep their defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute {
    }

    /// <summary>
    /// Parameter-only marker with no members, in the same form as the marker above.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute {
    }

    /// <summary>
    ///   ASP MVC attribute. If applied to a parameter, indicates that the value of the parameter
    ///   is the name of a master view or partial view. If applied to a method, indicates that the 
    ///   method returns the name of a master view or a partial view. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute {
    }

    /// <summary>
    /// Unlike the parameter markers, this can be placed on methods and classes. The name is spelled
    /// as it stands.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute {
    }

    /// <summary>
    /// Parameter-only marker with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute {
    }

    /// <summary>
    /// Parameter-only marker with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute {
    }

    /// <summary>
    /// Parameter-only marker with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute {
    }

    /// <summary>
    ///   ASP MVC attribute. Indicates that a method returns view or a path (from Views or Areas folder respectively) to it
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute {
    }

    /// <summary>
    ///   ASP MVC attribute. When applied to a parameter of an attribute, indicates that this parameter is an MVC action name 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute {
    }

    /// <summary>
    /// Allowed on methods or parameters, and inherited by overrides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute {
    }

    /// <summary>
    ///   The marked element's value is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
    public sealed class NotNullAttribute : Attribute {
    }

    /// <summary>
    ///   The marked method raises PropertyChanged for the property whose name it is handed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
        public NotifyPropertyChangedInvocatorAttribute() { }
        public NotifyPropertyChangedInvocatorAttribute(string parameterName) {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    ///   The marked parameter is a path to a file or folder, relative to BasePath when it is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class PathReferenceAttribute : Attribute {
        public PathReferenceAttribute() { }
        public PathReferenceAttribute([PathReference] string basePath) {
            BasePath = basePath;
        }

        public string BasePath { get; private set; }
    }
}
