// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Orders.Dto, written from how src/ uses them.
using System;
using System.Data;
using Mediachase.Data.Provider;

namespace Mediachase.Commerce.Orders.Dto
{
    /// <summary>
    /// Only the PaymentMethod table is defined here, and its rows hold just an id and a name; the
    /// platform's dataset has further tables and columns.
    /// </summary>
    public class PaymentMethodDto : DataSet
    {
        public PaymentMethodDto()
        {
            Tables.Add(PaymentMethod = new PaymentMethodDataTable());
        }

        public PaymentMethodDataTable PaymentMethod { get; }

        public class PaymentMethodDataTable : DtoTable<PaymentMethodRow>
        {
            public PaymentMethodDataTable()
                : base("PaymentMethod")
            {
            }

            public PaymentMethodRow NewPaymentMethodRow() => (PaymentMethodRow)NewRow();

            public void AddPaymentMethodRow(PaymentMethodRow row) => Rows.Add(row);
        }

        public class PaymentMethodRow : DtoRow
        {
            internal PaymentMethodRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid PaymentMethodId { get => Get<Guid>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
        }
    }

    /// <summary>
    /// Three tables are defined in this stub; the platform's dataset also holds parameter and
    /// payment restriction tables, among others.
    /// </summary>
    public class ShippingMethodDto : DataSet
    {
        public ShippingMethodDto()
        {
            Tables.Add(ShippingOption = new ShippingOptionDataTable());
            Tables.Add(ShippingMethod = new ShippingMethodDataTable());
            Tables.Add(MarketShippingMethods = new MarketShippingMethodsDataTable());
        }

        public ShippingOptionDataTable ShippingOption { get; }
        public ShippingMethodDataTable ShippingMethod { get; }
        public MarketShippingMethodsDataTable MarketShippingMethods { get; }

        public class ShippingOptionDataTable : DtoTable<ShippingOptionRow>
        {
            public ShippingOptionDataTable()
                : base("ShippingOption")
            {
            }

            public ShippingOptionRow NewShippingOptionRow() => (ShippingOptionRow)NewRow();

            public void AddShippingOptionRow(ShippingOptionRow row) => Rows.Add(row);
        }

        public class ShippingOptionRow : DtoRow
        {
            internal ShippingOptionRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid ShippingOptionId { get => Get<Guid>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public string Description { get => Get<string>(); set => Set(value); }
            public string SystemKeyword { get => Get<string>(); set => Set(value); }
            public string ClassName { get => Get<string>(); set => Set(value); }
            public DateTime Created { get => Get<DateTime>(); set => Set(value); }
            public DateTime Modified { get => Get<DateTime>(); set => Set(value); }
        }

        public class ShippingMethodDataTable : DtoTable<ShippingMethodRow>
        {
            public ShippingMethodDataTable()
                : base("ShippingMethod")
            {
            }

            /// <summary>
            /// No AddShippingMethodRow exists in this stub, unlike the platform's typed table, so
            /// rows go in through Rows.Add or an import.
            /// </summary>
            public ShippingMethodRow NewShippingMethodRow() => (ShippingMethodRow)NewRow();
        }

        public class ShippingMethodRow : DtoRow
        {
            internal ShippingMethodRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid ShippingMethodId { get => Get<Guid>(); set => Set(value); }
            public Guid ShippingOptionId { get => Get<Guid>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public string DisplayName { get => Get<string>(); set => Set(value); }
            public string Description { get => Get<string>(); set => Set(value); }
            public decimal BasePrice { get => Get<decimal>(); set => Set(value); }
            public string Currency { get => Get<string>(); set => Set(value); }
            public string LanguageId { get => Get<string>(); set => Set(value); }
            public bool IsActive { get => Get<bool>(); set => Set(value); }
            public bool IsDefault { get => Get<bool>(); set => Set(value); }
            public DateTime Created { get => Get<DateTime>(); set => Set(value); }
            public DateTime Modified { get => Get<DateTime>(); set => Set(value); }
        }

        public class MarketShippingMethodsDataTable : DtoTable<MarketShippingMethodsRow>
        {
            public MarketShippingMethodsDataTable()
                : base("MarketShippingMethods")
            {
            }

            public MarketShippingMethodsRow NewMarketShippingMethodsRow() => (MarketShippingMethodsRow)NewRow();
        }

        public class MarketShippingMethodsRow : DtoRow
        {
            internal MarketShippingMethodsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid ShippingMethodId { get => Get<Guid>(); set => Set(value); }
            public string MarketId { get => Get<string>(); set => Set(value); }
        }
    }
}
