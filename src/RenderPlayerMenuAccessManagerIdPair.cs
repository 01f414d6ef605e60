/*
 * Serializable main id and sub id pair whose used flag starts false after construction.
 */
using System;

[Serializable]
public class RenderPlayerMenuAccessManagerIdPair   {
    public RenderPlayerMenuAccessManagerIdPair (string _mainId, string _subId) {
        mainId = _mainId;
        subId = _subId;
    }
    public string mainId;
    public string subId;
    public bool used;
}
