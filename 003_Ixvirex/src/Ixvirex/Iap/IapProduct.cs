/*
 * Pairs a Data_Iap record with an index and orders such pairs by the record's order field, with
 * null entries first.
 */
using System;

namespace Ixvirex.Iap
{
    public class IapProduct
    {
        public Data_Iap product;
        public int index;


        /// <summary>
        /// The signature fits Comparison&lt;IapProduct&gt;, so it can be passed straight to
        /// List.Sort.
        /// </summary>
        public static int CompareProduct(IapProduct _a, IapProduct _b)
        {
            bool nullA = _a == null;
            bool nullB = _b == null;
            if (nullA && nullB)
                return 0;
            if (nullB)
                return 1;
            if (nullA)
                return -1;

            var a = _a.product;
            var b = _b.product;
            return a.order.CompareTo(b.order);
        }
    }



}
