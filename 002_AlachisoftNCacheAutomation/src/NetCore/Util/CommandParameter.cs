using System;
using System.Reflection;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.NetCore.Util
{
    /// <summary>
    /// One command-line option of a cmdlet, as the usage text shows it.
    /// </summary>
    public class CommandParameter
    {
        private readonly CLIArgumentAttribute _argument;
        private readonly PropertyInfo _property;

        public CommandParameter(CLIArgumentAttribute argument, PropertyInfo property)
        {
            _argument = argument;
            _property = property;
        }

        /// <summary>
        /// One usage line, for example "-p, --port &lt;Int32&gt;  Specifies the port ...". A flag
        /// shows no value; the positional option says that its value may also be given bare.
        /// </summary>
        public override string ToString()
        {
            string usage = (string.IsNullOrEmpty(_argument.ShortName) ? string.Empty : "-" + _argument.ShortName + ", ") + "--" + _argument.LongName;
            if (!_argument.IsFlagFor(_property.PropertyType))
            {
                Type type = Nullable.GetUnderlyingType(_property.PropertyType) ?? _property.PropertyType;
                usage += " <" + type.Name + ">";
            }
            if (_argument.IsPositional)
            {
                usage += " (or the value alone)";
            }
            return usage + "  " + _argument.Description;
        }
    }
}
