namespace Alachisoft.NCache.Automation.Util
{
    /// <summary>
    /// A command-line option with a short and a long name and a help text. It is matched as
    /// "-short", "--long", "/short" and "/long"; an empty short name gives no short forms.
    /// </summary>
    public class CLIArgumentAttribute : ArgumentAttribute
    {
        private readonly string _shortName;
        private readonly string _longName;
        private readonly string _description;
        private readonly bool? _isFlag;
        private readonly bool _isPositional;

        /// <param name="isFlag">True when the option takes no value, false when it takes one; null
        /// leaves it to the property's type. An attribute argument cannot be a nullable bool, hence
        /// object.</param>
        /// <param name="isPositional">True when a bare value binds to this option.</param>
        public CLIArgumentAttribute(string shortName, string longName, string description, object isFlag = null, bool isPositional = false)
            : base(string.IsNullOrEmpty(shortName) ? null : "/" + shortName, "/" + longName, string.IsNullOrEmpty(shortName) ? null : "-" + shortName, "--" + longName)
        {
            _shortName = shortName;
            _longName = longName;
            _description = description;
            _isFlag = isFlag as bool?;
            _isPositional = isPositional;
        }

        public string ShortName
        {
            get { return _shortName; }
        }

        public string LongName
        {
            get { return _longName; }
        }

        public string Description
        {
            get { return _description; }
        }

        public override bool? IsFlag
        {
            get { return _isFlag; }
        }

        public override bool IsPositional
        {
            get { return _isPositional; }
        }
    }
}
