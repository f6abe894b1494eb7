// Stand-in for the app store's billing behind NativeOSManager. Plain: prices come from a catalog
// the host fills, as a store console would ("" for a product not in it), and every purchase
// answers unpaid unless a test's own call made it answer paid.
using System;
using System.Collections.Generic;

namespace AppStore
{
    public static class Store
    {
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        static bool answerPaid;

        public static void SetCatalogPrice(string id, string price) { prices[id] = price; }

        public static string GetPrice(string id)
        {
            string price;
            return id != null && prices.TryGetValue(id, out price) ? price : "";
        }

        public static void Buy(string id, Action<bool> paidCallback)
        {
            if (paidCallback != null) { paidCallback(answerPaid); }
        }

        public static void SetTestAnswerPaid(bool paid) { answerPaid = paid; }

        public static void Reset()
        {
            prices.Clear();
            answerPaid = false;
        }
    }
}
