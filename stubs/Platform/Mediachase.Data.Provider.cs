// A plain stand-in of the platform's types in the namespace Mediachase.Data.Provider, written from how src/ uses them.
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Mediachase.Data.Provider
{
    public class TransactionScope : IDisposable
    {
        public void Complete()
        {
        }

        public void Dispose()
        {
        }
    }

    public class DataCommand
    {
        public string ConnectionString { get; set; }
    }

    public class ConnectionStringOptions
    {
        public string ConnectionString { get; set; }
    }

    public interface IConnectionStringHandler
    {
        ConnectionStringOptions Cms { get; }
        ConnectionStringOptions Commerce { get; }
    }

    public class ConnectionStringHandler : IConnectionStringHandler
    {
        public ConnectionStringOptions Cms { get; set; }
        public ConnectionStringOptions Commerce { get; set; }
    }

    // A typed row reads and writes its columns through properties named after them.
    public class DtoRow : DataRow
    {
        protected internal DtoRow(DataRowBuilder builder)
            : base(builder)
        {
        }

        protected T Get<T>([CallerMemberName] string column = null)
        {
            return IsNull(column) ? default : (T)this[column];
        }

        protected void Set(object value, [CallerMemberName] string column = null)
        {
            this[column] = value ?? DBNull.Value;
        }
    }

    // A typed table whose columns are its row type's properties; the id column counts down from -1 as a typed DataSet's auto-increment does.
    public class DtoTable<TRow> : TypedTableBase<TRow> where TRow : DtoRow
    {
        public DtoTable(string tableName, string idColumn = null)
        {
            TableName = tableName;
            foreach (var property in typeof(TRow).GetProperties().Where(p => p.DeclaringType.IsSubclassOf(typeof(DtoRow))))
            {
                Columns.Add(property.Name, property.PropertyType);
            }
            if (idColumn != null)
            {
                Columns[idColumn].AutoIncrement = true;
                Columns[idColumn].AutoIncrementSeed = -1;
                Columns[idColumn].AutoIncrementStep = -1;
            }
        }

        public int Count => Rows.Count;

        public TRow this[int index] => (TRow)Rows[index];

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (DataRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { builder }, null);
        }
    }
}
