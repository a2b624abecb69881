/*
 * Supplies fake order parts to code that asks an IOrderGroupFactory for them. Forms and shipments
 * are linked back to the order group only when that group is a FakeOrderGroup; any other group, or
 * null, leaves them without a parent. Line items, addresses, notes and payments come back as new
 * fakes that ignore the group.
 */
using System;

using EPiServer.Commerce.Order;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeOrderGroupFactory : IOrderGroupFactory
    {
        public IOrderGroupBuilder BuilderFor(IOrderGroup orderGroup)
        {
            throw new NotImplementedException();
        }

        public ICreditCardPayment CreateCardPayment(IOrderGroup orderGroup)
        {
            throw new NotImplementedException();
        }

        public ILineItem CreateLineItem(string code, IOrderGroup orderGroup)
        {
            // Only the code is set; every other line item value keeps its default.
            return new FakeLineItem { Code = code };
        }

        public IOrderAddress CreateOrderAddress(IOrderGroup orderGroup)
        {
            return new FakeOrderAddress();
        }

        public IOrderForm CreateOrderForm(IOrderGroup orderGroup)
        {
            FakeOrderForm orderForm = new FakeOrderForm();

            // The pattern check is false for null, so a null group still yields a form.
            if (orderGroup is FakeOrderGroup group)
            {
                orderForm.SetParentOrderGroup(group);
            }

            return orderForm;
        }

        public IOrderNote CreateOrderNote(IOrderGroup orderGroup)
        {
            return new FakeOrderNote();
        }

        public IPayment CreatePayment(IOrderGroup orderGroup)
        {
            return new FakePayment();
        }

        public IPayment CreatePayment(IOrderGroup orderGroup, Type paymentType)
        {
            return new FakePayment();
        }

        public IShipment CreateShipment(IOrderGroup orderGroup)
        {
            FakeShipment shipment = new FakeShipment();

            // Same rule as for forms: only a FakeOrderGroup becomes the shipment's parent.
            if (orderGroup is FakeOrderGroup group)
            {
                shipment.SetParentOrderGroup(group);
            }

            return shipment;
        }

        public ITaxValue CreateTaxValue(IOrderGroup orderGroup)
        {
            throw new NotImplementedException();
        }
    }
}
