/*
 * Serializable holder for three ad unit identifiers, each defaulting to empty.
 */
using System;

[Serializable]
public class AdsConfig
{
    public string BannerId = string.Empty;
    public string InterstitialId = string.Empty;
    public string RewardedId = string.Empty;
}
