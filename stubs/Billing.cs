// Stand-in for the app store's billing: no payment can be made here, so a purchase answers unpaid.
// Only a test's own call to Pay marks a product paid; a restart forgets it.
using System;
using System.Collections.Generic;

public static class Billing
{
    internal static readonly HashSet<string> paid = new HashSet<string>();

    public static void Pay(string productId)
    {
        paid.Add(productId);
    }

    /// <summary>
    /// Asks the store to buy the product; true only when it is paid.
    /// </summary>
    public static bool Purchase(string productId)
    {
        bool isPaid = paid.Contains(productId);
        Console.WriteLine("Store: " + productId + (isPaid ? " paid" : " unpaid"));
        return isPaid;
    }
}
