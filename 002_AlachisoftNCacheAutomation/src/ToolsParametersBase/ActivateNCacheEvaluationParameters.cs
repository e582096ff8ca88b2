/*
 * Holds the inputs for an evaluation registration as backing fields behind properties. Each
 * property carries PowerShell's Parameter attribute and a CLIArgument attribute giving a short
 * name, a long name and help text. Nothing is mandatory or validated at this level, and every
 * parameter can also be taken by name from the properties of a piped-in object. Defaults live in
 * the field initialisers: an unset string reads as empty, the port as 8250 and the two nullable
 * enums as null.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for registering a machine for evaluation with an evaluation key.
    /// </summary>
    public class ActivateNCacheEvaluationParameters : CommonParametersBase
    {
        /// <summary>
        /// The name fields start empty rather than null, because validation reads their length.
        /// </summary>
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _email = string.Empty;
        private string _company = string.Empty;
        private string _key = string.Empty;
        /// <summary>
        /// The server name stays empty unless given, and the help text ties that empty default to
        /// the local machine.
        /// </summary>
        private string _server = string.Empty;
        /// <summary>
        /// Starts at 8250, the management port; the cmdlet uses it as it is.
        /// </summary>
        private int _port = 8250;
        /// <summary>
        /// Null when not given: the machine keeps its current registration type.
        /// </summary>
        private RegisterationType? _registerAs;
        /// <summary>
        /// Null when not given: the user is asked before the registration type changes.
        /// </summary>
        private BinaryChoice? _reRegisterMachine;

        /// <summary>
        /// The key is not mandatory and is not checked here, so an omitted key reads as an empty
        /// string, not null.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the evaluation key.")]
        [CLIArgument("k", "key", "Specifies the evaluation key.", isFlag: false)]
        public string Key
        {
            get { return _key; }
            // Like every setter here, it stores the value exactly as given, null included, so the
            // empty start holds only while the property is left unset.
            set { _key = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the first name of the user.")]
        [CLIArgument("fn", "first-name", "Specifies the first name of the user.", isFlag: false)]
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the last name of the user.")]
        [CLIArgument("ln", "last-name", "Specifies the last name of the user.", isFlag: false)]
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the email address of the user.")]
        [CLIArgument("e", "email", "Specifies the email address of the user.", isFlag: false)]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the company name of the user.")]
        [CLIArgument("comp", "company", "Specifies the company name of the user.", isFlag: false)]
        public string Company
        {
            get { return _company; }
            set { _company = value; }
        }

        /// <summary>
        /// The nullable enum keeps "not given" distinct from every chosen value. PowerShell
        /// converts a string such as "Developer" to the enum at binding and rejects names the enum
        /// lacks before the setter runs.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the type to register this machine as. Valid values are \"CacheServer\", \"RemoteClient\" and \"Developer\". The default is the current type.")]
        [CLIArgument("ra", "register-as", "Specifies the type to register this machine as. Valid values are \"CacheServer\", \"RemoteClient\" and \"Developer\". The default is the current type.", isFlag: false)]
        public RegisterationType? RegisterAs
        {
            get { return _registerAs; }
            set { _registerAs = value; }
        }

        /// <summary>
        /// This uses the same nullable pattern with BinaryChoice, so null, Yes and No are three
        /// separate outcomes for the reader of this object.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies whether to change the registration type without asking. Valid values are \"Yes\" or \"No\".")]
        [CLIArgument("rrm", "re-register-machine", "Specifies whether to change the registration type without asking. Valid values are \"Yes\" or \"No\".", isFlag: false)]
        public BinaryChoice? ReRegisterMachine
        {
            get { return _reRegisterMachine; }
            set { _reRegisterMachine = value; }
        }

        /// <summary>
        ///  Server to register through its service; empty registers this machine.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a server name where the cache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the cache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// Unlike the two nullable fields, Port is a plain int, so an explicit -Port 8250 and an
        /// omitted port look the same.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", isFlag: false)]
        public int Port
        {
            get { return _port; }
            // Any int is accepted, including zero and negative values. No range check happens in
            // this class.
            set { _port = value; }
        }
    }
}
