/*
 * Parses the activation tool's command line and carries out one licensing action: online or manual
 * activation, deactivation, the second manual step with an auth code, a log-only run, or
 * evaluation registration and extension. Run picks the evaluation path when the first argument
 * asks for it, and the activation path otherwise. Both paths collect switch values, validate them
 * and copy them into an ActData object. That object is then handed to Activation or to the Common
 * helpers. MachineInfo's static IgnoreVM, CreateLog and StaticMac settings are set here before any
 * activation call reads them. GetAssembly is hooked to assembly resolution before Run is called.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Alachisoft.NCache.NActivateCommon;
using Alachisoft.NCache.Common.Licensing;
using Alachisoft.NCache.Common.ErrorHandling;

namespace Alachisoft.NCache.Activate
{
    using Common = Alachisoft.NCache.NActivateCommon.Common;

    /// <summary>
    /// Holds no instance state; Run is the only instance member and forwards to static methods, so
    /// every call starts from fresh local values apart from the static MachineInfo settings.
    /// </summary>
    class NActivate
    {

        /// <summary>
        /// Entry point of the actual application.
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>-1 if there is an error and 0 if the program completes successfully.</returns>
        internal int Run(string[] args)
        {
            // Only the first argument is checked for this switch. The whole array, switch
            // included, is passed on; the evaluation parser matches nothing for it and skips it.
            if (args.Length != 0 && args[0] == "-RegisterNCacheForEvaluation")
            {
                return RegisterNCacheEvaluation(args);
            }
            // Every other command line, including an empty one, goes through the activation
            // parser.
            return Activation(args);
        }

        /// <summary>
        /// Assembly Resolver. Loads a requested assembly from the library folder
        /// of the installation that matches the current platform.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">Holds the arguments necessary to attach to the ResolveAssembly() event and to continue with the loading of the assembly</param>
        /// <returns>Requested Assembly</returns>
        internal static Assembly GetAssembly(object sender, ResolveEventArgs args)
        {
            try
            {
                // The installation root is the parent of the folder holding the running assembly,
                // e.g. a tool in root/bin gives root.
                string ncDir = System.IO.Directory.GetParent(Assembly.GetExecutingAssembly().Location).Parent.FullName;
                // This default is kept only on platforms that are neither Windows nor Linux.
                string directoryPath = Path.Combine(ncDir, "tools", "libs");

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    directoryPath = Path.Combine(ncDir, "service");
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    directoryPath = Path.Combine(ncDir, "lib");
                }

                return Assembly.LoadFrom(Path.Combine(directoryPath, new AssemblyName(args.Name).Name + ".dll"));
            }
            catch
            {
                // Any failure, such as a missing file, returns null, which tells the runtime this
                // handler could not resolve the assembly.
                return null;
            }
        }
        /// <summary>
        /// Parses command line arguments and performs activation if valid arguments are found.
        /// </summary>
        /// <param name="args">Parameters specified by the user</param>
        /// <returns>-1 in case of error.</returns>
        private static int Activation(string[] args)
        {
            ILogger logger = CreateConsoleLogger();
            // The same logger is shared by the activation manager and the activation data built
            // below.
            Activation activationMgr = new Activation(logger);

            try
            {

                // A null result stops the run with -1 before any argument is read.
                ActData aData = ActData.CreateActivationData(logger);

                if (aData == null)
                    return -1;

                bool IgnoreVMArg = false, CreateLogArg = false;
                // The first pass reads only the -i and -log switches, because they decide whether
                // the admin check below is skipped. The main loop reads them again and ignores them.
                for (int ix = 0; ix < args.Length; ix++)
                {
                    string arg = args[ix];
                    if (arg.Equals("/i") || arg.Equals("-i"))
                    {
                        MachineInfo.IgnoreVM = true;
                        IgnoreVMArg = true;

                    }
                    if (arg.Equals("/log") || arg.Equals("-log"))
                    {
                        MachineInfo.CreateLog = true;
                        CreateLogArg = true;
                    }
                }

                // MachineInfo fields are static, so they are reset when the switch is absent, to
                // keep a value set earlier in the process from carrying over.
                if (IgnoreVMArg == false)
                {
                    MachineInfo.IgnoreVM = false;
                }
                if (CreateLogArg == false)
                {
                    MachineInfo.CreateLog = false;
                }

                // Either -i or -log on its own lets a non-admin user continue; only a run with
                // neither switch needs admin rights.
                if (!IgnoreVMArg && !CreateLogArg && !Common.IsAdmin())
                {
                    System.Console.WriteLine("Activation requires root privileges.");

                    return -1;
                }

                string license = string.Empty;
                string fName = string.Empty;
                string lName = string.Empty;
                string email = string.Empty;
                string organization = string.Empty;
                string ncachePath = string.Empty;
                string city = string.Empty;
                string state = string.Empty;
                string country = string.Empty;
                string zip = string.Empty;
                string phone = string.Empty;
                string mac = string.Empty;
                // Defaults to "-1", so ClientCpus ends up as -1 when the switch is not given.
                string noOfClient = "-1";
                string deploymentEnvironment = string.Empty;
                bool deactivate = false;
                bool help = false;
                bool printLogo = true;
                bool manual = false;
                bool extendLicense = false;
                // A non-empty value here sends the run down the manual step-2 path ahead of all
                // field validation.
                string manualActivationStep2Data = string.Empty;
                // Process parameters

                for (int ix = 0; ix < args.Length; ix++)
                {
                    string arg = args[ix];
                    if (arg.Equals("/k") || arg.Equals("-k")) // License Key
                    {
                        if (ix + 1 < args.Length)
                        {
                            license = args[++ix];
                        }
                    }
                    else if (arg.Equals("/f") || arg.Equals("-f")) // First Name
                    {
                        if (ix + 1 < args.Length)
                        {
                            fName = args[++ix];
                        }
                    }
                    else if (arg.Equals("/l") || arg.Equals("-l")) // Last Name
                    {
                        if (ix + 1 < args.Length)
                        {
                            lName = args[++ix];
                        }
                    }
                    else if (arg.Equals("/e") || arg.Equals("-e")) // Email Address
                    {
                        if (ix + 1 < args.Length)
                        {
                            email = args[++ix];
                        }
                    }
                    else if (arg.Equals("/comp") || arg.Equals("/company") || arg.Equals("-comp") || arg.Equals("-company")) // Organization
                    {
                        if (ix + 1 < args.Length)
                        {
                            organization = args[++ix];
                        }
                    }
                    else if (arg.Equals("/a") || arg.Equals("-a")) //NCachePath
                    {
                        if (ix + 1 < args.Length)
                        {
                            ncachePath = args[++ix];
                        }
                    }
                    else if (arg.Equals("/city") || arg.Equals("-city")) //City
                    {
                        if (ix + 1 < args.Length)
                        {
                            city = args[++ix];
                        }
                    }
                    else if (arg.Equals("/s") || arg.Equals("-s")) // State
                    {
                        if (ix + 1 < args.Length)
                        {
                            state = args[++ix];
                        }
                    }
                    else if (arg.Equals("/c") || arg.Equals("/country") || arg.Equals("-c") || arg.Equals("-country")) // Country
                    {
                        if (ix + 1 < args.Length)
                        {
                            country = args[++ix];
                        }
                    }
                    else if (arg.Equals("/z") || arg.Equals("-z")) // Zip
                    {
                        if (ix + 1 < args.Length)
                        {
                            zip = args[++ix];
                        }
                    }
                    else if (arg.Equals("/p") || arg.Equals("-p")) // Phone
                    {
                        if (ix + 1 < args.Length)
                        {
                            phone = args[++ix];
                        }
                    }
                    else if (arg.Equals("/d") || arg.Equals("-d")) // Deactivate
                    {
                        deactivate = true;
                    }
                    else if (arg.Equals("/?") || arg.Equals("-?") || arg.Equals("-h")) // Usage
                    {
                        help = true;
                    }
                    else if (arg.Equals("/nologo") || arg.Equals("-nologo")) // NoLogo
                    {
                        printLogo = false;
                    }
                    else if (arg.Equals("/r") || arg.Equals("-r")) // Reactivate
                    {
                        // These two flags are written straight into the activation data rather
                        // than into local variables, so they take effect as soon as they are
                        // parsed.
                        aData.LicenseProperties.Product.Reactivation = true;
                    }
                    else if (arg.Equals("/ar") || arg.Equals("-ar")) // AutoRenew
                    {
                        aData.LicenseProperties.Product.AutoRenewal = true;
                    }
                    else if (arg.Equals("/auth") || arg.Equals("-auth")) // AuthCode
                    {
                        if (ix + 1 < args.Length)
                        {
                            manualActivationStep2Data = args[++ix];
                        }
                    }
                    else if (arg.Equals("/m") || arg.Equals("-m")) // Manual
                    {
                        manual = true;
                    }
                    else if (arg.Equals("/ext") || arg.Equals("-ext")) // Extend
                    {
                        extendLicense = true;
                    }
                    else if (arg.Equals("/mac") || arg.Equals("-mac")) // Mac
                    {
                        if (ix + 1 < args.Length)
                            mac = args[++ix];
                    }
                    else if (arg.Equals("/environment") || arg.Equals("/v") || arg.Equals("-environment") || arg.Equals("-v")) // Deployment Environment
                    {
                        if (ix + 1 < args.Length)
                            deploymentEnvironment = args[++ix];
                    }
                    else if (arg.Equals("/clients") || arg.Equals("/n") || arg.Equals("-clients") || arg.Equals("-n")) // No of client CPUs
                    {
                        if (ix + 1 < args.Length)
                            noOfClient = args[++ix];
                    }
                }

                // When auto-renewal is set, the logo is skipped even without -nologo.
                if (printLogo && !aData.LicenseProperties.Product.AutoRenewal) // Do not show logo if it is an automatic license upgration
                {
                    Helper.PrintLogo();
                }

                // Help prints usage and returns 0 before any other switch is validated.
                if (help)   // Print Usage
                {
                    Helper.PrintUsage();
                    return 0;
                }

                // Step 2 uses only the auth code and the activation data; names, email, key and
                // environment are not checked on this path.
                if (manualActivationStep2Data.Length > 0) // Perform manual step-2 of activation
                {
                    activationMgr.ManualActivateStep2(manualActivationStep2Data, aData);
                    System.Console.WriteLine(Environment.NewLine);
                    return 0;
                }

                // Validate the required input fields supplied by the command line
                if (!aData.LicenseProperties.Product.AutoRenewal && !deactivate)
                {
                    if (fName.Length == 0)
                    {
                        System.Console.WriteLine("{0}First Name is not specified{0}", Environment.NewLine);
                        return -1;
                    }
                }

                if (!aData.LicenseProperties.Product.AutoRenewal && !deactivate)
                {
                    if (lName.Length == 0)
                    {
                        System.Console.WriteLine("{0}Last Name is not specified{0}", Environment.NewLine);
                        return -1;
                    }
                }

                // Email is required for every run except deactivation, auto-renewal included.
                if (!deactivate)
                {
                    if (email.Length == 0)
                    {
                        System.Console.WriteLine("{0}Email is not specified{0}", Environment.NewLine);
                        return -1;
                    }
                }

                if (!deactivate)
                {
                    // The address must hold exactly one '@' that is neither first nor last. "a@b"
                    // passes. "@b" fails because the index is 0. "a@" fails because index 1 is not
                    // below length-1, which is 1. "a@b@c" fails because the first and last indexes
                    // differ.
                    if (string.IsNullOrEmpty(email) || !email.Contains("@") || (email.IndexOf('@') <= 0 || email.IndexOf('@') >= email.Length - 1 || email.IndexOf('@') != email.LastIndexOf('@')))
                    {
                        System.Console.WriteLine("{0}Invalid email address supplied{0}", Environment.NewLine);
                        return -1;
                    }

                }


                // The key is checked in this order: empty for every mode, then 24 characters for
                // activation, then 13 characters for an extension. An extension key therefore
                // skips the 24-character rule.
                if (license.Length == 0)
                {
                    System.Console.WriteLine(Environment.NewLine + Common.EMPTY_KEY_ERROR + Environment.NewLine);
                    return -1;
                }
                else if (!deactivate && license.Length != 24 && !extendLicense)
                {
                    System.Console.WriteLine(Environment.NewLine + Common.INVALID_KEY_ERROR + Environment.NewLine);
                    return -1;
                }
                else if (extendLicense && license.Length != 13)
                {
                    System.Console.WriteLine(Environment.NewLine + Common.INVALID_EXTENSION_KEY_ERROR + Environment.NewLine);
                    return -1;
                }
                if (deactivate)
                {
                    // Deactivation needs an auth code already held in the activation data, since
                    // nothing in this method sets it. Without one the run returns -1 and prints
                    // nothing.
                    if (string.IsNullOrEmpty(aData.LicenseProperties.UserInfo.AuthCode))
                    {
                        return -1;
                    }

                    if (license.Length != 24)
                    {
                        System.Console.WriteLine("{0}Invalid license key.{0}", Environment.NewLine);
                        return -1;
                    }
                }

                if (!deactivate)
                {
                    // The environment name may be empty only for an extension, but it is still
                    // passed to IsValidEnvironmentName in that case.
                    if (string.IsNullOrEmpty(deploymentEnvironment) && !extendLicense)
                    {
                        System.Console.WriteLine(Environment.NewLine + Common.EMPTY_ENVIRONMENT_ERROR + Environment.NewLine);
                        return -1;
                    }
                    if (!Common.IsValidEnvironmentName(deploymentEnvironment))
                    {
                        System.Console.WriteLine(Environment.NewLine + Common.INVALID_ENVIRONMENT_ERROR + Environment.NewLine);
                        return -1;
                    }

                    // The same key field feeds two targets: LicenseKey for activation and
                    // DeactivateCode for deactivation.
                    aData.LicenseProperties.UserInfo.LicenseKey = license;
                }
                else
                {
                    aData.LicenseProperties.UserInfo.DeactivateCode = license;
                }

                //set environment if not empty
                if (!string.IsNullOrEmpty(deploymentEnvironment))
                    aData.LicenseProperties.DeploymentInfo.Name = deploymentEnvironment;

                // Convert.ToInt32 throws for text such as "abc" or for a value outside the int
                // range such as "99999999999". Both cases are reported as an invalid client CPU
                // count.
                int clientCpus = -1;
                try
                {
                    if (!string.IsNullOrEmpty(noOfClient))
                        clientCpus = Convert.ToInt32(noOfClient);
                }
                catch (Exception)
                {
                    System.Console.WriteLine("Client Cpus must be a valid integer.");
                    return -1;
                }

                aData.LicenseProperties.DeploymentInfo.ClientCpus = clientCpus;

                // Each of these fields overwrites the activation data only when a value was given,
                // so anything ActData already held is kept otherwise.
                if (!string.IsNullOrEmpty(fName))
                    aData.LicenseProperties.UserInfo.FirstName = fName;

                if (!string.IsNullOrEmpty(lName))
                    aData.LicenseProperties.UserInfo.LastName = lName;

                // Email is not copied during deactivation, even when one was supplied.
                if (!deactivate && !string.IsNullOrEmpty(email))
                    aData.LicenseProperties.UserInfo.Email = email;

                if (!string.IsNullOrEmpty(organization))
                    aData.LicenseProperties.UserInfo.Company = organization;

                if (!string.IsNullOrEmpty(city))
                    aData.LicenseProperties.UserInfo.City = city;

                if (!string.IsNullOrEmpty(state))
                    aData.LicenseProperties.UserInfo.State = state;

                if (!string.IsNullOrEmpty(country))
                    aData.LicenseProperties.UserInfo.Country = country;

                if (!string.IsNullOrEmpty(zip))
                    aData.LicenseProperties.UserInfo.Zip = zip;

                if (!string.IsNullOrEmpty(phone))
                    aData.LicenseProperties.UserInfo.Phone = phone;

                // The MAC override is stored lowercase in static MachineInfo, e.g. "AA-BB-CC"
                // becomes "aa-bb-cc".
                if (!string.IsNullOrEmpty(mac))
                    MachineInfo.StaticMac = mac.ToLower();

                if (extendLicense)
                {
                    // Marks the request as an evaluation extension for every activation path that
                    // follows, manual or online.
                    aData.LicenseProperties.Product.EvalExtension = true;
                }

                // Do data validation and actual activation

                if (!deactivate) // Activate
                {

                    if (!manual) // Do actual activation
                    {
                        // With -log, the activation data is written out through ToLinearText and
                        // no activation call is made.
                        if (!MachineInfo.CreateLog)
                        {
                            string activationMessage = null;
                            activationMgr.Activate(aData, ref activationMessage);
                        }
                        else
                        {
                            aData.ToLinearText();
                            System.Console.WriteLine("{0}{0}Activation data is successfully logged.", Environment.NewLine);
                        }

                    }
                    else  // Do manual Activation - Step 1
                    {
                        // Step 1 builds the request code from the filled-in data. The data is
                        // saved before the code is printed, and the method returns 0 at once.
                        string manualStep1Data = activationMgr.ManualActivateStep1(aData);
                        aData.Save();
                        if (!extendLicense)
                            System.Console.WriteLine("Following is an \"Activation Request Code URL\" generated according to the licensing details specified.");
                        else
                            System.Console.WriteLine("Following is an \"Evaluation Extension Request Code URL\" generated according to the licensing details specified.");
                        System.Console.WriteLine(Environment.NewLine);
                        System.Console.WriteLine(manualStep1Data);
                        System.Console.WriteLine(Environment.NewLine);
                        return 0;
                    }
                }

                else // Deactivate
                {
                    // Set before any deactivation branch, so the online, log and manual paths all
                    // see the flag.
                    aData.IsDeactivation = true;
                    if (!manual) // Do actual deactivation
                    {
                        if (!MachineInfo.CreateLog)
                        {
                            activationMgr.Deactivate(aData);
                        }
                        else
                        {
                            // Unlike the activation log path, stored data is loaded before it is
                            // written out.
                            aData.Load();
                            aData.ToLinearText();
                            System.Console.WriteLine("{0}{0}Activation data is successfully logged.", Environment.NewLine);
                        }

                    }
                    else  // Do manual deactivation
                    {
                        string manualStep1Data = activationMgr.ManualDeactivate(aData);
                        aData.Save();
                        // The printed instructions depend on whether the activation data reports a
                        // cloud activation.
                        if (aData.IsCloudActivation)
                            System.Console.WriteLine(Common.MANUAL_CLOUD_DEACTIVATION_MESSAGE);
                        else
                            System.Console.WriteLine(Common.MANUAL_ONPREM_DEACTIVATION_MESSAGE);

                        System.Console.WriteLine(Environment.NewLine);
                        System.Console.WriteLine(manualStep1Data);
                        System.Console.WriteLine(Environment.NewLine);
                        return 0;
                    }
                }
                
            }

            catch (System.IO.IOException)
            {
                System.Console.WriteLine(ErrorMessages.GetErrorMessage(15003));

                return -1;
            }
            catch (Exception e)
            {
                // Any other failure prints only the exception message and returns -1.
                System.Console.WriteLine(e.Message);
                return -1;
            }

            // Online activation, deactivation and log runs all end here with a blank line and 0;
            // the manual paths return earlier.
            System.Console.WriteLine("");
            return 0;
        }
        /// <summary>
        /// Creates Console Logger to log Licensing
        /// </summary>
        /// <returns>Console Logger</returns>
        static ILogger CreateConsoleLogger()
        {
            // Gives the activation code a logger that writes to the console.
            return new ConsoleLogger();

        }

        /// <summary>
        /// performs NCache registration for evalaluation or evaluation extension.
        /// </summary>
        /// <param name="args">Parameters specified by the user</param>
        /// <returns>-1 in case of error.</returns>
        private static int RegisterNCacheEvaluation(string[] args)
        {
            string email = string.Empty;
            string key = string.Empty;
            string fName = string.Empty;
            string lName = string.Empty;
            string organization = string.Empty;

            bool extendLicense = false;
            bool registerForEvaluation = false;

            // Defaults to false. When both -UpdateMac and -NotUpdateMac are given, the last one
            // wins.
            bool updateMac = false;

            // Value switches consume the next argument as in Activation. The three mode switches
            // here are matched only in their exact case with a leading dash.
            for (int ix = 0; ix < args.Length; ix++)
            {
                string arg = args[ix];
                if (arg.Equals("/k") || arg.Equals("-k")) // License Key
                {
                    if (ix + 1 < args.Length)
                    {
                        key = args[++ix];
                    }
                }
                else if (arg.Equals("/f") || arg.Equals("-f")) // First Name
                {
                    if (ix + 1 < args.Length)
                    {
                        fName = args[++ix];
                    }
                }
                else if (arg.Equals("/l") || arg.Equals("-l")) // Last Name
                {
                    if (ix + 1 < args.Length)
                    {
                        lName = args[++ix];
                    }
                }
                else if (arg.Equals("/e") || arg.Equals("-e")) // Email Address
                {
                    if (ix + 1 < args.Length)
                    {
                        email = args[++ix];
                    }
                }
                else if (arg.Equals("/comp") || arg.Equals("/company") || arg.Equals("-comp") || arg.Equals("-company")) // Organization
                {
                    if (ix + 1 < args.Length)
                    {
                        organization = args[++ix];
                    }
                }
                else if (arg.Equals("-ExtentionKey"))
                {
                    extendLicense = true;
                }
                else if (arg.Equals("-EvaluationKey"))
                {
                    registerForEvaluation = true;

                }
                else if (arg.Equals("-UpdateMac"))
                {
                    updateMac = true;
                }
                else if (arg.Equals("-NotUpdateMac"))
                {
                    updateMac = false;
                }
            }


            // Email may be omitted only for an extension; an evaluation registration needs it.
            if (string.IsNullOrEmpty(email) && !extendLicense)
            {
                System.Console.WriteLine("{0}Email must be specified{0}", Environment.NewLine);
                return -1;
            }

            //can be eval or extension
            if ((string.IsNullOrEmpty(key)) || ((!registerForEvaluation && !extendLicense)))
            {
                System.Console.WriteLine("{0}Atleast one key (Evaluation Key or Extension key) must be specified.{0}", Environment.NewLine);
                return -1;
            }

            // No logger is passed here, unlike the activation path, and the result is used without
            // a null check.
            ActData aData = ActData.CreateActivationData(null);
            // The key is stored as TrialKey whether it is an evaluation key or an extension key.
            aData.LicenseProperties.UserInfo.TrialKey = key;

            if (!string.IsNullOrEmpty(fName))
                aData.LicenseProperties.UserInfo.FirstName = fName;

            if (!string.IsNullOrEmpty(lName))
                aData.LicenseProperties.UserInfo.LastName = lName;

            if (!string.IsNullOrEmpty(email))
                aData.LicenseProperties.UserInfo.Email = email;

            if (!string.IsNullOrEmpty(organization))
                aData.LicenseProperties.UserInfo.Company = organization;

            // The data is saved before the registration call, so the names and email are stored
            // even if registration later reports a problem.
            aData.Save();

            string message = string.Empty;
            // When both switches are given, the extension path wins and only the key is passed.
            if (extendLicense)
            {
                message = Common.ExtendNCacheEvaluation(key);
            }
            else
            {
                message = Common.RegisterNCacheEvaluation(key, email, fName, lName, organization, aData, updateMac);
            }

            // The returned message is printed and 0 is returned whatever the message says.
            System.Console.WriteLine(message);
            return 0;
        }
    }
}
