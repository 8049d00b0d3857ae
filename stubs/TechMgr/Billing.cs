// Stand-in for the in-app purchase service behind TechMgr.Billing: there is no store here, so every
// purchase answers unpaid and nothing is granted.
using System;

namespace TechMgr
{
    public static class Billing
    {
        public static void PurchaseProduct(string sku) =>
            Console.WriteLine($"[billing] {sku}: not paid (no store here), nothing granted");
    }
}
