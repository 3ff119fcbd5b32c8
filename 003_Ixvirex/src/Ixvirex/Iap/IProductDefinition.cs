/*
 * Declares a purchasable product's read-only fields: ids, ordering, payment scheme, icon, currency
 * type, title, prices and an int IsOpen.
 */
using System;

namespace Ixvirex.Iap {
    public interface IProductDefinition {
        string Index { get; }
        string ProductId { get; }
        int Order { get; }
        int PaymentSchemeId { get; }
        string Icon { get; }
        int CurrencyType { get; }
        string Title { get; }
        string LocalPrice { get; }
        string USD { get; }
        int IsOpen { get; }
    }

}
