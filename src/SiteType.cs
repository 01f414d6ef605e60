 /// <summary>
 /// Lowercase site kinds; none is 0 and the default, and legalnotice is 6.
 /// </summary>
 public enum SiteType { 
    none,
    paypal,
    eula,
    privacy,
    other,
    oauth,
    legalnotice
}
