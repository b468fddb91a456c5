// Stand-in for the hit builders of the Google Analytics v4 Unity plugin (global namespace):
// EventHitBuilder, ItemHitBuilder and AppViewHitBuilder with the fluent setters src calls, and
// getters so a test can read a recorded event or screen hit.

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
    public ItemHitBuilder SetTransactionID(string transactionID) { return this; }
    public ItemHitBuilder SetName(string name) { return this; }
    public ItemHitBuilder SetSKU(string sku) { return this; }
    public ItemHitBuilder SetCategory(string category) { return this; }
    public ItemHitBuilder SetPrice(double price) { return this; }
    public ItemHitBuilder SetQuantity(long quantity) { return this; }
    public ItemHitBuilder SetCurrencyCode(string currencyCode) { return this; }
}

public class AppViewHitBuilder
{
    public string ScreenName { get; private set; } = "";

    public AppViewHitBuilder SetScreenName(string screenName) { ScreenName = screenName; return this; }
}
