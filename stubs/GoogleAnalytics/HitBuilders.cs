// Stand-in for the hit builders of the Google Analytics v4 Unity plugin (global namespace):
// EventHitBuilder, ItemHitBuilder and AppViewHitBuilder with the fluent setters src calls, and
// getters so a test can read a recorded hit.

public class EventHitBuilder
{
    public string EventCategory { get; private set; } = "";
    public string EventAction { get; private set; } = "";
    public string EventLabel { get; private set; } = "";

    public EventHitBuilder SetEventCategory(string eventCategory) { EventCategory = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { EventAction = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { EventLabel = eventLabel; return this; }
}

public class ItemHitBuilder
{
    public string TransactionID { get; private set; } = "";
    public string Name { get; private set; } = "";
    public string SKU { get; private set; } = "";
    public string Category { get; private set; } = "";
    public double Price { get; private set; }
    public long Quantity { get; private set; }
    public string CurrencyCode { get; private set; } = "";

    public ItemHitBuilder SetTransactionID(string transactionID) { TransactionID = transactionID; return this; }
    public ItemHitBuilder SetName(string name) { Name = name; return this; }
    public ItemHitBuilder SetSKU(string sku) { SKU = sku; return this; }
    public ItemHitBuilder SetCategory(string category) { Category = category; return this; }
    public ItemHitBuilder SetPrice(double price) { Price = price; return this; }
    public ItemHitBuilder SetQuantity(long quantity) { Quantity = quantity; return this; }
    public ItemHitBuilder SetCurrencyCode(string currencyCode) { CurrencyCode = currencyCode; return this; }
}

public class AppViewHitBuilder
{
    public string ScreenName { get; private set; } = "";

    public AppViewHitBuilder SetScreenName(string screenName) { ScreenName = screenName; return this; }
}
