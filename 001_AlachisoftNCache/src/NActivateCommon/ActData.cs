using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

using Alachisoft.NCache.Common.Licensing;

namespace Alachisoft.NCache.NActivateCommon
{
    /// <summary>
    /// The data of one activation, deactivation or evaluation registration: what the user
    /// entered, this machine's data, and what an earlier run saved.
    /// </summary>
    public class ActData
    {
        /// <summary>
        /// The environment variable that names the folder of the saved data.
        /// </summary>
        public const string DataFolderVariable = "NACTIVATE_DATA_DIR";

        private ILogger _logger;

        public LicenseProperties LicenseProperties { get; set; } = new LicenseProperties();

        public bool IsDeactivation { get; set; }

        public bool IsCloudActivation { get; set; }

        public string MachineName
        {
            get { return MachineInfo.MachineName; }
        }

        public string OperatingSystem
        {
            get { return MachineInfo.OperatingSystem; }
        }

        public int Cores
        {
            get { return MachineInfo.Cores; }
        }

        public string MacAddress
        {
            get { return MachineInfo.MacAddress; }
        }

        /// <summary>
        /// The folder that NACTIVATE_DATA_DIR names, else NActivate in the user's local
        /// application data folder.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NActivate");
                }
                return folder;
            }
        }

        private static string DataFile
        {
            get { return Path.Combine(DataFolder, "activation.json"); }
        }

        /// <summary>
        /// Makes the data and loads what an earlier run saved (the auth code that deactivation
        /// needs). Returns null, with the reason logged, when the saved data cannot be read.
        /// </summary>
        public static ActData CreateActivationData(ILogger logger)
        {
            ActData data = new ActData();
            data._logger = logger;
            try
            {
                data.Load();
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.Error("The saved activation data in " + DataFile + " could not be read: " + e.Message);
                }
                return null;
            }
            return data;
        }

        /// <summary>
        /// Writes the data to the data folder.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(DataFile, JsonSerializer.Serialize(this));
        }

        /// <summary>
        /// Fills the user and deployment fields that are still empty from the saved data.
        /// Returns false when nothing is saved.
        /// </summary>
        public bool Load()
        {
            if (!File.Exists(DataFile))
            {
                return false;
            }
            ActData saved = JsonSerializer.Deserialize<ActData>(File.ReadAllText(DataFile));
            Fill(LicenseProperties.UserInfo, saved.LicenseProperties.UserInfo);
            Fill(LicenseProperties.DeploymentInfo, saved.LicenseProperties.DeploymentInfo);
            IsCloudActivation |= saved.IsCloudActivation;
            return true;
        }

        private static void Fill(object target, object saved)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties())
            {
                object value = property.GetValue(target);
                if (value == null || value.Equals(string.Empty) || value.Equals(-1))
                {
                    property.SetValue(target, property.GetValue(saved));
                }
            }
        }

        /// <summary>
        /// The data as a plain, reversible code: Base64 of its serialized form.
        /// </summary>
        public string ToRequestCode()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this)));
        }

        /// <summary>
        /// Writes the data as text, one field a line, to a log file in the data folder and says
        /// where.
        /// </summary>
        public void ToLinearText()
        {
            StringBuilder text = new StringBuilder();
            AppendLines(text, string.Empty, this);
            string path = Path.Combine(DataFolder, "activation-data.log");
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(path, text.ToString());
            if (_logger != null)
            {
                _logger.Info("The activation data is written to " + path);
            }
        }

        private static void AppendLines(StringBuilder text, string prefix, object data)
        {
            foreach (PropertyInfo property in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = property.GetValue(data);
                if (value != null && value.GetType().Namespace == typeof(ActData).Namespace)
                {
                    AppendLines(text, prefix + property.Name + ".", value);
                }
                else
                {
                    text.AppendLine(prefix + property.Name + ": " + value);
                }
            }
        }
    }

    /// <summary>
    /// The licence details of the activation data.
    /// </summary>
    public class LicenseProperties
    {
        public ProductInfo Product { get; set; } = new ProductInfo();

        public UserInfo UserInfo { get; set; } = new UserInfo();

        public DeploymentInfo DeploymentInfo { get; set; } = new DeploymentInfo();
    }

    /// <summary>
    /// What kind of activation is asked for.
    /// </summary>
    public class ProductInfo
    {
        public bool Reactivation { get; set; }

        public bool AutoRenewal { get; set; }

        public bool EvalExtension { get; set; }
    }

    /// <summary>
    /// The user's details and the keys and codes of the licence.
    /// </summary>
    public class UserInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Company { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string Zip { get; set; }

        public string Phone { get; set; }

        public string LicenseKey { get; set; }

        public string DeactivateCode { get; set; }

        public string AuthCode { get; set; }

        public string TrialKey { get; set; }
    }

    /// <summary>
    /// The environment the licence is deployed in.
    /// </summary>
    public class DeploymentInfo
    {
        public string Name { get; set; }

        public int ClientCpus { get; set; } = -1;
    }
}
