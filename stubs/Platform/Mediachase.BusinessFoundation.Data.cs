// A plain stand-in of the platform's types in the namespace Mediachase.BusinessFoundation.Data, written from how src/ uses them.
using System;

namespace Mediachase.BusinessFoundation.Data
{
    public class DataContext : IDisposable
    {
        public DataContext(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public static DataContext Current { get; set; }

        public string ConnectionString { get; }

        public void Dispose()
        {
        }
    }
}
