// A plain stand-in of the platform's types in the namespace Mediachase.MetaDataPlus.Configurator, written from how src/ uses them.
using System.Collections.Generic;

namespace Mediachase.MetaDataPlus.Configurator
{
    public class MetaClass
    {
        public MetaClass(MetaDataContext context, string name)
        {
            Id = context.MetaClasses.Count + 1;
            Name = name;
            context.MetaClasses[name] = this;
        }

        public int Id { get; }
        public string Name { get; }
        public MetaFieldCollection MetaFields { get; } = new MetaFieldCollection();

        public static MetaClass Load(MetaDataContext context, string name)
        {
            return context.MetaClasses.TryGetValue(name, out var metaClass) ? metaClass : null;
        }

        public void AddField(MetaField field)
        {
            MetaFields.Add(field);
        }
    }

    public class MetaFieldCollection : List<MetaField>
    {
        public MetaField this[string name] => Find(f => f.Name == name);
    }

    public class MetaField
    {
        private MetaField(string name, MetaDataType dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }
        public MetaDataType DataType { get; }
        public List<string> Dictionary { get; } = new List<string>();

        /// <summary>
        /// The platform's Create stores the namespace, friendly name, description, length and flags
        /// with the new field; this stub keeps only the name and the data type and ignores the
        /// other arguments.
        /// </summary>
        public static MetaField Create(MetaDataContext context, string metaNamespace, string name, string friendlyName, string description, MetaDataType dataType, int length, bool allowNulls, bool multiLanguageValue, bool allowSearch, bool isEncrypted)
        {
            return context.MetaFields[name] = new MetaField(name, dataType);
        }

        public static MetaField Load(MetaDataContext context, string name)
        {
            return context.MetaFields.TryGetValue(name, out var field) ? field : null;
        }
    }
}
