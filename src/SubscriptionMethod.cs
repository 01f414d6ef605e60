/// <summary>
/// Billing period; none (0) comes before yearly (1) and monthly (2).
/// </summary>
public enum SubscriptionMethod { none, yearly, monthly }
