/*
 * Collects TLS settings for NCache nodes: certificate name and thumbprint, the mutual-TLS choices,
 * and switches that pick which traffic to encrypt. The switch properties write into the node and
 * flag fields inherited from TLSConfigurationParameterBase, so code holding either type sees the
 * same state. The two mutual-TLS options are strings that their setters restrict to "true" or
 * "false". The PFX path and password are PowerShell parameters only.
 */
using Alachisoft.NCache.Automation.Util;
using System;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class TLSConfigurationParameters : TLSConfigurationParameterBase
    {
        private string _certificateName = string.Empty;
        /// <summary>
        /// Kept as text: client-to-server mutual TLS starts off ("false"), while server-to-server
        /// starts on ("true").
        /// </summary>
        private string _useMutualTLSForClientToServer = "false";
        private string _useMutualTLSForServerToServer = "true";
        private string _certificateThumbprint = string.Empty;
        /// <summary>
        /// Internal and without a property, so only code in this assembly can set it; it starts
        /// false.
        /// </summary>
        internal bool _enable = false;

        /// <summary>
        ///  The name of the certificate.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "The CertificateName parameter specifies the name of the TLS certificate to be used for encryption. Provide the unique name associated with the desired TLS certificate for secure communication.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "certificate-name", "The CertificateName parameter specifies the name of the TLS certificate to be used for encryption. Provide the unique name associated with the desired TLS certificate for secure communication.", false, false)]
        public string CertificateName
        {
            // Mandatory and ValidateNotNullOrEmpty let PowerShell refuse a missing or empty name
            // before this setter runs.
            get { return this._certificateName; }
            set { this._certificateName = value; }
        }

        /// <summary>
        ///  The thumbprint.
        /// </summary>
        [CLIArgument("ct", "certificate-thumbprint", "Specifies the unique thumbprint of the TLS certificate to ensure its authenticity and integrity. Provide the fingerprint value associated with the desired TLS certificate for secure communication.", false, false)]
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the unique thumbprint of the TLS certificate to ensure its authenticity and integrity. Provide the fingerprint value associated with the desired TLS certificate for secure communication.")]
        [ValidateNotNullOrEmpty]
        public string CertificateThumbprint
        {
            // Stored exactly as given; no format check on the thumbprint happens here.
            get { return _certificateThumbprint; }
            set { _certificateThumbprint = value; }
        }

        /// <summary>
        ///  The use mutual TLS for Client-Server communication.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false, HelpMessage = "Enforces the requirement for a valid client TLS certificate during communication. When enabled, client nodes connecting to the server must present a valid TLS certificate for authentication.")]
        [CLIArgument("umtfcts", "use-mutual-tls-for-client-to-server", "Enforces the requirement for a valid client TLS certificate during communication. When enabled, client nodes connecting to the server must present a valid TLS certificate for authentication.")]
        public string UseMutualTLSForClientToServer
        {
            // Returns the text as stored, so the input's letter case survives; for example, "TRUE"
            // stays "TRUE".
            get { return _useMutualTLSForClientToServer; }
            set
            {
                // Compares in lower case, so "True" and "FALSE" pass and are stored unchanged,
                // while "yes" throws ArgumentException and keeps the previous value. A null value
                // fails at ToLower with NullReferenceException.
                if (value.ToLower() != "true" && value.ToLower() != "false") { throw new ArgumentException("Parameter value must either be true or false"); }
                else _useMutualTLSForClientToServer = value;
            }
        }

        /// <summary>
        ///  The use mutual TLS for Server-Server communication.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false, HelpMessage = "Enforces the requirement for a valid server TLS certificate during communication. When enabled, server nodes connecting to the server must present a valid TLS certificate for authentication.")]
        [CLIArgument("umtfsts", "use-mutual-tls-for-server-to-server", "Enforces the requirement for a valid server TLS certificate during communication. When enabled, server nodes connecting to the server must present a valid TLS certificate for authentication.")]
        public string UseMutualTLSForServerToServer
        {
            get { return _useMutualTLSForServerToServer; }
            set
            {
                // Same rule as the client-to-server setter: any casing of true or false is kept as
                // typed, and anything else throws ArgumentException, leaving the default "true" in
                // place.
                if (value.ToLower() != "true" && value.ToLower() != "false") { throw new ArgumentException("Parameter value must either be true or false"); }
                else _useMutualTLSForServerToServer = value;
            }
        }

        /// <summary>
        /// Indicates whether to Client-server communication to be secured.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false, HelpMessage = "Enables TLS encryption for communication between client and server nodes.")]
        [CLIArgument("csc", "client-server-communication", "Enables TLS encryption for communication between client and server nodes.")]
        public SwitchParameter ClientServerCommunication
        {
            // Writes the inherited _clientServerTLS flag; when the switch is absent the flag stays
            // false.
            get { return _clientServerTLS; }
            set { _clientServerTLS = value; }
        }

        /// <summary>
        /// Indicates whether to Server-to-server communication to be secured.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false, HelpMessage = "Enables TLS encryption for communication between server nodes within a cluster.")]
        [CLIArgument("stsc", "server-to-server-communication", "Enables TLS encryption for communication between server nodes within a cluster.")]
        public SwitchParameter ServerToServerCommunication
        {
            // Backed by the inherited _serverToServerTLS field rather than a field of this class.
            get { return _serverToServerTLS; }
            set { _serverToServerTLS = value; }
        }

        /// <summary>
        /// Indicates whether to Bridge-communication to be secured.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false, HelpMessage = "Enables TLS encryption for communication between NCache bridge and geographically separate caches.")]
        [CLIArgument("bc", "bridge-communication", "Enables TLS encryption for communication between NCache bridge and geographically separate caches.")]
        public SwitchParameter BridgeCommunication
        {
            // Sets the inherited _bridgeTLS flag; because ValueFromPipelineByPropertyName is
            // false, a piped object's property cannot supply it.
            get { return _bridgeTLS; }
            set { _bridgeTLS = value; }
        }

        /// <summary>
        /// Has a Parameter attribute but no CLIArgument, unlike the other options here, and reads
        /// null when not given.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false)]
        public string PFXPath { get; set; } 

        /// <summary>
        /// An auto-property like PFXPath, held as a plain string and null when unset.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = false)]
        public string PFXPassword { get; set; }
    }
}
