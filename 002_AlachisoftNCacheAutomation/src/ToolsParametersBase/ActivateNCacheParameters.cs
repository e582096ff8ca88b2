/*
 * Gathers the inputs for a licence activation. They cover the online path, where the user's
 * contact and address details travel with the key, and the two-step offline path driven by
 * OfflineActivate and AuthCode. Each property wraps a backing field that sets its default, and
 * none is mandatory. Deciding which fields a key type or path needs is therefore left to the code
 * that reads this object. KeyType, RegisterAs and ReRegisterMachine are enums, which PowerShell's
 * binder converts from strings and rejects when a name is not a member.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for activating a machine with a licence key or an evaluation extension key,
    /// online or offline.
    /// </summary>
    public class ActivateNCacheParameters : CommonParametersBase
    {
        /// <summary>
        /// The name fields start empty rather than null, because validation reads their length.
        /// </summary>
        private string _firstName = string.Empty;
        /// <summary>
        /// The name and email fields share the empty default, and nothing here checks an email's
        /// format or that the names are present.
        /// </summary>
        private string _lastName = string.Empty;
        private string _email = string.Empty;
        /// <summary>
        /// One field carries either kind of key. Which kind it is depends only on KeyType, because
        /// no check here inspects the key's content.
        /// </summary>
        private string _key = string.Empty;
        /// <summary>
        /// This starts as License, so the help text's requirement of an environment applies unless
        /// -KeyType Extension is passed.
        /// </summary>
        private KeyTypeParam _keyType = KeyTypeParam.License;
        /// <summary>
        /// No check here links Environment to KeyType, so an omitted environment reads as an empty
        /// string for either key type.
        /// </summary>
        private string _environment = string.Empty;
        private string _company = string.Empty;
        /// <summary>
        /// The address fields down to the zip code are strings with empty defaults and no format
        /// checks. A phone number or zip code is kept exactly as typed.
        /// </summary>
        private string _address = string.Empty;
        private string _city = string.Empty;
        private string _state = string.Empty;
        private string _country = string.Empty;
        private string _phone = string.Empty;
        private string _zipCode = string.Empty;
        /// <summary>
        /// This stays empty unless given. The help text pairs a non-empty value with
        /// -OfflineActivate for the completing run.
        /// </summary>
        private string _authCode = string.Empty;
        /// <summary>
        /// A plain int starting at 0 with no range attribute, so zero, negative and very large
        /// counts all bind unchanged.
        /// </summary>
        private int _clients = 0;
        private string _server = string.Empty;
        /// <summary>
        /// Starts at 8250, the management port; the cmdlet uses it as it is.
        /// </summary>
        private int _port = 8250;
        /// <summary>
        /// Null when not given: the machine keeps its current registration type.
        /// </summary>
        private ActivationRegisterationType? _registerAs;
        /// <summary>
        /// Null when not given: the user is asked before the registration type changes.
        /// </summary>
        private BinaryChoice? _reRegisterMachine;

        /// <summary>
        ///  Licence key, or evaluation extension key when KeyType is Extension.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the license key, or the evaluation extension key when -KeyType is Extension.")]
        [CLIArgument("k", "key", "Specifies the license key, or the evaluation extension key when --key-type is Extension.", isFlag: false)]
        public string Key
        {
            get { return _key; }
            // This stores the value unchanged, null included, so the empty start holds only while
            // the property is unset. Every string setter in this class behaves the same way.
            set { _key = value; }
        }

        /// <summary>
        /// KeyType is not nullable, unlike RegisterAs, so an omitted key type and an explicit
        /// License cannot be told apart.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the type of the key. Valid values are \"License\" (default) and \"Extension\".")]
        [CLIArgument("kt", "key-type", "Specifies the type of the key. Valid values are \"License\" (default) and \"Extension\".", isFlag: false)]
        public KeyTypeParam KeyType
        {
            get { return _keyType; }
            // Code can set any KeyTypeParam member directly, while the binder limits command-line
            // input to the enum's names.
            set { _keyType = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the name of the environment in which this machine is used. Required for a license key.")]
        [CLIArgument("env", "environment", "Specifies the name of the environment in which this machine is used. Required for a license key.", isFlag: false)]
        public string Environment
        {
            get { return _environment; }
            set { _environment = value; }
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

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the address of the user.")]
        [CLIArgument("ad", "address", "Specifies the address of the user.", isFlag: false)]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the city of the user.")]
        [CLIArgument("ct", "city", "Specifies the city of the user.", isFlag: false)]
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the state of the user.")]
        [CLIArgument("st", "state", "Specifies the state of the user.", isFlag: false)]
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the country of the user.")]
        [CLIArgument("co", "country", "Specifies the country of the user.", isFlag: false)]
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the phone number of the user.")]
        [CLIArgument("ph", "phone", "Specifies the phone number of the user.", isFlag: false)]
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the zip code of the user.")]
        [CLIArgument("zc", "zip-code", "Specifies the zip code of the user.", isFlag: false)]
        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the number of client CPUs to activate.")]
        [CLIArgument("cl", "clients", "Specifies the number of client CPUs to activate.", isFlag: false)]
        public int Clients
        {
            get { return _clients; }
            set { _clients = value; }
        }

        /// <summary>
        ///  Code received for an offline activation; with OfflineActivate it completes the activation.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the authorization code received for an offline activation. Use it with -OfflineActivate to complete the activation.")]
        [CLIArgument("ac", "auth-code", "Specifies the authorization code received for an offline activation. Use it with --offline-activate to complete the activation.", isFlag: false)]
        public string AuthCode
        {
            get { return _authCode; }
            set { _authCode = value; }
        }

        /// <summary>
        /// An auto-property SwitchParameter reads as not present when omitted. Because it binds by
        /// property name, a piped object with a Reactivate boolean property can also set it.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies that the machine is activated again with its current registration type.")]
        [CLIArgument("r", "reactivate", "Specifies that the machine is activated again with its current registration type.")]
        public SwitchParameter Reactivate { get; set; }

        /// <summary>
        /// Both steps of the offline flow use this switch. The first run leaves AuthCode empty, and
        /// the completing run sets both.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies that the activation is done offline: a request code is printed, to be completed later with -AuthCode.")]
        [CLIArgument("oa", "offline-activate", "Specifies that the activation is done offline: a request code is printed, to be completed later with --auth-code.")]
        public SwitchParameter OfflineActivate { get; set; }

        /// <summary>
        /// This uses ActivationRegisterationType, not the RegisterationType of the evaluation
        /// parameters. Its help text names only CacheServer and RemoteClient.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the type to register this machine as. Valid values are \"CacheServer\" and \"RemoteClient\". The default is the current type.")]
        [CLIArgument("ra", "register-as", "Specifies the type to register this machine as. Valid values are \"CacheServer\" and \"RemoteClient\". The default is the current type.", isFlag: false)]
        public ActivationRegisterationType? RegisterAs
        {
            get { return _registerAs; }
            set { _registerAs = value; }
        }

        /// <summary>
        /// Null, Yes and No stay three distinct states, so an unset value can be told apart from an
        /// explicit No.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies whether to change the registration type without asking. Valid values are \"Yes\" or \"No\".")]
        [CLIArgument("rrm", "re-register-machine", "Specifies whether to change the registration type without asking. Valid values are \"Yes\" or \"No\".", isFlag: false)]
        public BinaryChoice? ReRegisterMachine
        {
            get { return _reRegisterMachine; }
            set { _reRegisterMachine = value; }
        }

        /// <summary>
        ///  Server to activate through its service; empty activates this machine.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a server name where the cache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the cache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// The port starts at 8250 rather than at a sentinel such as the -1 used by the startup
        /// loader parameters, so there is no way to tell whether the user passed it.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", isFlag: false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
    }
}
