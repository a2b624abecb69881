// A plain stand-in of the platform's types in the namespace Mediachase.MetaDataPlus, written from how src/ uses them.
using System.Collections.Generic;
using System.Globalization;
using Mediachase.MetaDataPlus.Configurator;

namespace Mediachase.MetaDataPlus
{
    public class MetaDataOptions
    {
        public bool DisableVersionSync { get; set; }
    }

    public enum MetaDataType
    {
        ShortString,
        LongString,
        EnumSingleValue,
        EnumMultiValue,
        DictionarySingleValue,
        DictionaryMultiValue
    }

    // A context and its clones share one store of meta classes, fields and saved objects; a clone may read and write another language.
    public class MetaDataContext
    {
        public static MetaDataContext Instance { get; set; } = new MetaDataContext();

        internal Dictionary<string, MetaClass> MetaClasses { get; } = new Dictionary<string, MetaClass>();
        internal Dictionary<string, MetaField> MetaFields { get; } = new Dictionary<string, MetaField>();
        internal Dictionary<(string, int, string), MetaObject> MetaObjects { get; } = new Dictionary<(string, int, string), MetaObject>();

        public bool UseCurrentThreadCulture { get; set; } = true;
        public string Language { get; set; }

        internal string CurrentLanguage => UseCurrentThreadCulture ? CultureInfo.CurrentUICulture.Name : Language;

        public MetaDataContext Clone()
        {
            return (MetaDataContext)MemberwiseClone();
        }
    }

    public class MetaObject
    {
        private readonly Dictionary<string, object[]> _values = new Dictionary<string, object[]>();

        public MetaObject(MetaClass metaClass, int objectId)
        {
            MetaClass = metaClass;
            Id = objectId;
        }

        public MetaClass MetaClass { get; }
        public int Id { get; }
        public string CreatorId { get; set; }
        public string ModifierId { get; set; }

        public object[] this[string fieldName]
        {
            get { return _values.TryGetValue(fieldName, out var values) ? values : null; }
            set { _values[fieldName] = value; }
        }

        public static MetaObject Load(MetaDataContext context, int objectId, MetaClass metaClass)
        {
            return context.MetaObjects.TryGetValue((metaClass.Name, objectId, context.CurrentLanguage), out var metaObject) ? metaObject : null;
        }

        /// <summary>
        /// The platform saves the object's values to the database here; this stub only files the
        /// object in memory under its class name, its id and the context's current language.
        /// </summary>
        public int AcceptChanges(MetaDataContext context)
        {
            context.MetaObjects[(MetaClass.Name, Id, context.CurrentLanguage)] = this;
            return Id;
        }
    }

    public static class MetaHelper
    {
        public static void SetMetaFieldValue(MetaDataContext context, MetaObject metaObject, string fieldName, object[] values)
        {
            metaObject[fieldName] = values;
        }
    }
}
