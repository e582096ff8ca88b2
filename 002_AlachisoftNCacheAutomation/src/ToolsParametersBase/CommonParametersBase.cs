/*
 * Base PowerShell cmdlet class holding options shared by the tools: help and logo switches, an
 * output sink and a tool name. It builds the -h usage text by reflecting over the runtime type's
 * public properties, so the CLIArgument options of each derived parameter class are listed.
 */
using System.Management.Automation;
using System.Text;
using Alachisoft.NCache.Automation.ToolsOutput;
using System.Reflection;
using System.Linq;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.NetCore.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class CommonParametersBase : PSCmdlet
    {
        private IOutputConsole _outputProvider;
        internal bool isPowershell = true;
        public bool printLogo = true;
        private string _toolName;

        /// <summary>
        /// Starts true, so NoLogo reads true when it is not given; the logo follows printLogo.
        /// </summary>
        private bool _noLogo = true;

        /// <summary>
        /// Has CLIArgument but no Parameter attribute, so PowerShell does not bind it; it still
        /// shows up in the GenerateOptionUsage output.
        /// </summary>
        [CLIArgument("h", "help", "Displays this detailed help message")]
        public SwitchParameter IsUsage
        {
            get;set;
        }

        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Suppresses display of the logo banner.")]
        [CLIArgument("nl", "no-logo", "Suppresses display of the logo banner.")]
        public SwitchParameter NoLogo
        {
            get
            {
                return _noLogo;
            }
            set
            {
                _noLogo = value;
                // Only a true value touches printLogo. Setting NoLogo to true and then to false
                // keeps printLogo false, so the logo stays off.
                if (_noLogo)
                {
                    printLogo = false;
                }
            }
        }

        public IOutputConsole OutputProvider
        {
            get { return _outputProvider; }
            set { _outputProvider = value; }
        }

        public string TOOLNAME
        {
            get { return _toolName; }
            // The suffix is added on every write: setting "Foo" makes TOOLNAME read "Foo Cmdlet",
            // and writing that back gives "Foo Cmdlet Cmdlet".
            set { _toolName = value + " Cmdlet"; }
        }

        /// <ShortDescription >
        /// Generate options usage dialog.
        /// From the attributes of command line options, create a CommandParameter
        /// for each parameter (to be displayed when -h is used).
        /// </ShortDescription>
        public virtual string GenerateOptionUsage()
        {


            var stringbuilder = new StringBuilder();

            // GetType returns the runtime type, so properties declared in derived parameter
            // classes are included, in the order reflection returns them.
            PropertyInfo[] parameters = GetType().GetProperties();
            stringbuilder.AppendLine("Options: ").AppendLine();
            foreach (var parameter in parameters)
            {
                // Only the first ArgumentAttribute-typed attribute is taken. A property is skipped
                // when it has none, or when that first attribute is not a CLIArgumentAttribute.
                object attribute = parameter.GetCustomAttributes(typeof(ArgumentAttribute), false).FirstOrDefault();
                CLIArgumentAttribute argumentattr = attribute as CLIArgumentAttribute;
                if (argumentattr != null)
                {
                    CommandParameter cmdparam = new CommandParameter(argumentattr, parameter);
                    // Each option becomes a line indented by four spaces, followed by a blank
                    // line.
                    stringbuilder.AppendLine("    "+cmdparam.ToString()).AppendLine();
                }
            }

            return stringbuilder.ToString();
        }
    }
}
