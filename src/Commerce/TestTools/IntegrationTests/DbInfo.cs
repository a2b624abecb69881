/*
 * Connection string paired with the database name parsed from it.
 */
namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    public class DbInfo
    {
        public string ConnectionString { get; set; }
        public string DbName { get; set; }
    }
}
