/*
 * Declares two attributes for test classes: one carries no data and may only be put on classes,
 * the other carries a single Enabled flag.
 */
namespace EPiServer.Commerce.TestTools.IntegrationTests
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class IgnoreDbRestoreAttribute : System.Attribute
    {
        public IgnoreDbRestoreAttribute()
        {
        }
    }

    /// <summary>
    /// Used to indicate if carts should be serialized or not during TestInitialize.
    /// Can be used to speed up tests.
    /// </summary>
    public sealed class SerializedCartsAttribute : System.Attribute
    {
        /// <summary>
        /// The parameterless form forwards true, so a bare [SerializedCarts] means Enabled is true.
        /// </summary>
        public SerializedCartsAttribute()
            : this(true) { }

        public SerializedCartsAttribute(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; set; }
    }
}
