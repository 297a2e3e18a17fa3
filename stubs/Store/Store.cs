// Stand-in for the billing service (the code names no store SDK, so its members are what MgrUnlock
// calls): a product's price and country code, and purchases and restores, every one answered
// unpaid (failed); only a test's own call (SetAnswer) makes it answer paid, or cancelled by the buyer.
using System.Collections.Generic;

public static class Store
{
    public class Product
    {
        public string ID, Price, CountryCode;
    }

    static readonly Dictionary<string, Product> s_Products = new Dictionary<string, Product>();
    public enum Answer { Failed, Cancelled, Paid }

    static Answer s_Answer;

    /// <summary>The host's catalogue: a product and its price in a country.</summary>
    public static void AddProduct(string productID, string price, string countryCode)
    {
        s_Products[productID] = new Product { ID = productID, Price = price, CountryCode = countryCode };
    }

    /// <summary>For tests only: how purchases and restores are answered from now on.</summary>
    public static void SetAnswer(Answer answer) { s_Answer = answer; }

    public static void Reset() { s_Products.Clear(); s_Answer = Answer.Failed; }

    /// <summary>The product, or null when the store does not sell it.</summary>
    public static Product GetProduct(string productID)
    {
        Product product;
        return productID != null && s_Products.TryGetValue(productID, out product) ? product : null;
    }

    /// <summary>Paid when the purchase is paid; a product that is not sold fails.</summary>
    public static Answer Purchase(string productID) { return GetProduct(productID) != null ? s_Answer : Answer.Failed; }

    /// <summary>Paid when the product was bought before.</summary>
    public static Answer Restore(string productID) { return Purchase(productID); }
}
