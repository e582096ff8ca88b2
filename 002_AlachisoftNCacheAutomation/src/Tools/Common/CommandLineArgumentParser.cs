using System;
using System.Globalization;
using System.Management.Automation;
using System.Reflection;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Tools.Common
{
    /// <summary>
    /// Fills an object's public properties that carry an ArgumentAttribute (or a
    /// CLIArgumentAttribute) from command-line arguments.
    /// </summary>
    public static class CommandLineArgumentParser
    {
        /// <summary>
        /// An argument that names an option ("-short", "--long" or a slash form) sets it: a flag
        /// to true, any other option to the argument that follows, converted to the property's
        /// type. A bare value binds to the positional option, once. Anything else throws an
        /// ArgumentException, and so does an option whose value is missing or cannot be
        /// converted.
        /// </summary>
        public static void CommandLineParser(ref object obj, string[] args)
        {
            PropertyInfo[] properties = obj.GetType().GetProperties();
            PropertyInfo positional = null;
            foreach (PropertyInfo property in properties)
            {
                ArgumentAttribute attribute = property.GetCustomAttribute<ArgumentAttribute>();
                if (positional == null && attribute != null && attribute.IsPositional)
                {
                    positional = property;
                }
            }

            bool positionalBound = false;
            for (int i = 0; i < args.Length; i++)
            {
                ArgumentAttribute attribute;
                PropertyInfo property = FindOption(properties, args[i], out attribute);
                if (property == null)
                {
                    if (positional == null || positionalBound)
                    {
                        throw new ArgumentException("Unknown argument: " + args[i]);
                    }
                    SetValue(obj, positional, args[i], args[i]);
                    positionalBound = true;
                }
                else if (attribute.IsFlagFor(property.PropertyType))
                {
                    SetValue(obj, property, bool.TrueString, args[i]);
                }
                else
                {
                    if (i + 1 >= args.Length)
                    {
                        throw new ArgumentException("A value must be given for " + args[i] + ".");
                    }
                    SetValue(obj, property, args[++i], args[i - 1]);
                }
            }
        }

        private static PropertyInfo FindOption(PropertyInfo[] properties, string arg, out ArgumentAttribute found)
        {
            foreach (PropertyInfo property in properties)
            {
                ArgumentAttribute attribute = property.GetCustomAttribute<ArgumentAttribute>();
                if (attribute != null && Array.Exists(attribute.Names, name => string.Equals(name, arg, StringComparison.OrdinalIgnoreCase)))
                {
                    found = attribute;
                    return property;
                }
            }
            found = null;
            return null;
        }

        private static void SetValue(object obj, PropertyInfo property, string value, string option)
        {
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object converted;
            try
            {
                if (type == typeof(SwitchParameter))
                {
                    converted = new SwitchParameter(bool.Parse(value));
                }
                else if (type.IsEnum)
                {
                    converted = Enum.Parse(type, value, true);
                }
                else
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                throw new ArgumentException("Invalid value '" + value + "' for " + option + ".", e);
            }
            property.SetValue(obj, converted);
        }
    }
}
