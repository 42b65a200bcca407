/*
 * Turns a SKUS member into the product id string the billing service is asked for.
 */

/// <summary>
/// Extension methods on SKUS.
/// </summary>
public static class SKUSExtensions
{
    /// <summary>
    /// Returns the member's name, which is the product id (e.g. "booster_pack_1_low").
    /// </summary>
    public static string GetSKUString(this SKUS inSku)
    {
        return inSku.ToString();
    }
}
