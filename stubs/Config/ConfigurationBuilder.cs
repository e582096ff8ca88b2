// Stand-in for the reader of configuration files: an XML file whose root element holds one element
// per configuration object, each named after its registered root type (for example
// <configuration><CacheServerConfig>...</CacheServerConfig></configuration>), read with the
// XmlSerializer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Alachisoft.NCache.Common.Configuration
{
    public class ConfigurationBuilder
    {
        private readonly string _path;
        private readonly List<Type> _rootTypes = new List<Type>();

        public ConfigurationBuilder(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The objects read, in the file's order; null until ReadConfiguration has found one.
        /// </summary>
        public object[] Configuration { get; private set; }

        public void RegisterRootConfigurationObject(Type type)
        {
            _rootTypes.Add(type);
        }

        public void ReadConfiguration()
        {
            List<object> objects = new List<object>();
            foreach (XElement element in XDocument.Load(_path).Root.Elements())
            {
                Type type = _rootTypes.FirstOrDefault(t => t.Name == element.Name.LocalName);
                if (type != null)
                {
                    using (XmlReader reader = element.CreateReader())
                    {
                        objects.Add(new XmlSerializer(type).Deserialize(reader));
                    }
                }
            }
            Configuration = objects.Count > 0 ? objects.ToArray() : null;
        }
    }
}
