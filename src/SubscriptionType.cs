/// <summary>
/// none aliases freeUser, both 0, so an unset value reads as freeUser.
/// </summary>
public enum SubscriptionType { freeUser, premiumUser, authenticating, none = freeUser }
