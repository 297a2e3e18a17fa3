// Stand-in for the billing service (the code names no store SDK, so its members are what MgrUnlock
// calls): a product's price and country code, and purchases and restores, every one answered
// unpaid; only a test's own call (AnswerPaid) makes it answer paid.
using System.Collections.Generic;

public static class Store
{
    public class Product
    {
        public string ID, Price, CountryCode;
    }

    static readonly Dictionary<string, Product> s_Products = new Dictionary<string, Product>();
    static bool s_Paid;

    /// <summary>The host's catalogue: a product and its price in a country.</summary>
    public static void AddProduct(string productID, string price, string countryCode)
    {
        s_Products[productID] = new Product { ID = productID, Price = price, CountryCode = countryCode };
    }

    /// <summary>For tests only: from now on purchases and restores are answered paid or not.</summary>
    public static void AnswerPaid(bool paid) { s_Paid = paid; }

    public static void Reset() { s_Products.Clear(); s_Paid = false; }

    /// <summary>The product, or null when the store does not sell it.</summary>
    public static Product GetProduct(string productID)
    {
        Product product;
        return productID != null && s_Products.TryGetValue(productID, out product) ? product : null;
    }

    /// <summary>True when the purchase is paid.</summary>
    public static bool Purchase(string productID) { return s_Paid && GetProduct(productID) != null; }

    /// <summary>True when the product was bought before.</summary>
    public static bool Restore(string productID) { return s_Paid && GetProduct(productID) != null; }
}
