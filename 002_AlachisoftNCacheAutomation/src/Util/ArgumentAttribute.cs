using System;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.Util
{
    /// <summary>
    /// Marks a public property as a command-line option. Each name is matched as it is written,
    /// for example "/s" or "--server". An attribute whose names are all empty marks the positional
    /// argument, the one given as a bare value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ArgumentAttribute : Attribute
    {
        private readonly string[] _names;
        private readonly object _defaultValue;

        public ArgumentAttribute(string shortNotation, string fullName)
            : this(shortNotation, fullName, null, null, null)
        {
        }

        public ArgumentAttribute(string shortNotation, string fullName, string shortNotation2, string fullName2)
            : this(shortNotation, fullName, shortNotation2, fullName2, null)
        {
        }

        public ArgumentAttribute(string shortNotation, string fullName, string shortNotation2, string fullName2, object defaultValue)
        {
            _names = Array.FindAll(new[] { shortNotation, fullName, shortNotation2, fullName2 }, name => !string.IsNullOrEmpty(name));
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// The non-empty names, as written.
        /// </summary>
        public string[] Names
        {
            get { return _names; }
        }

        public object DefaultValue
        {
            get { return _defaultValue; }
        }

        public virtual bool IsPositional
        {
            get { return _names.Length == 0; }
        }

        /// <summary>
        /// Null leaves it to the property's type: a SwitchParameter or bool takes no value.
        /// </summary>
        public virtual bool? IsFlag
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the option takes no value, for a property of the given type.
        /// </summary>
        public bool IsFlagFor(Type propertyType)
        {
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            return IsFlag ?? (type == typeof(SwitchParameter) || type == typeof(bool));
        }
    }
}
