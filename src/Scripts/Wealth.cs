/*
 * Keeps the player's amounts of each wealth type as pint values, which are stored encrypted in
 * memory. Lives start at MaxLives and every other type reads as 0 until it is first set. Each Set
 * stores the new absolute value and, when a payment service exists, reports it with the change and
 * the transaction type. Payments maps a purchase kind to the wealth type it sets. Items' values
 * and prices come from the fixed partner config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum WealthType
{
    RUBIES,
    LIVES,
    PREMIUM_ACCOUNT,
    NO_ADS
}

public enum TransactionType
{
    Purchase,
    Game
}

public enum ResourceType
{
    Star,
    Gold,
    Ruby,
    Life
}

public static class Wealth
{
    public const int MaxLives = 5;
    /// <summary>
    /// Only LIVES has an entry at first. The int MaxLives turns into an encrypted pint through its
    /// implicit conversion.
    /// </summary>
    private static readonly DictionaryFixed<WealthType, pint> values = new DictionaryFixed<WealthType, pint>
    {
        { WealthType.LIVES, MaxLives }
    };

    public static int Get(WealthType type)
    {
        pint value;
        // A type with no entry yet reads as 0.
        return values.TryGetValue(type, out value) ? value : 0;
    }

    public static void Set(WealthType type, int newValue, TransactionType txType)
    {
        // The delta is taken before the overwrite. For example, 50 rubies set to 170 reports a
        // delta of 120.
        int delta = newValue - Get(type);
        values[type] = newValue;
        // The value changes even without a payment service; only the report is skipped.
        if (The.paymentService != null)
            The.paymentService.OnWealthChanged(type, newValue, delta, txType, DateTime.Now);
    }

    public static bool IsPremiumAccount()
    {
        return Get(WealthType.PREMIUM_ACCOUNT) > 0;
    }

    /// <summary>
    /// Gives back the life a level took when it was started, up to MaxLives.
    /// </summary>
    public static void ReturnLife()
    {
        // At 5 lives nothing happens. At 3 lives the count becomes 4, reported as a Game
        // transaction.
        if (Get(WealthType.LIVES) < MaxLives)
            Set(WealthType.LIVES, Get(WealthType.LIVES) + 1, TransactionType.Game);
    }
}

public enum PurchaseKind
{
    no_ads,
    premium_account,
    rubies_50,
    rubies_120,
    rubies_300,
    rubies_1000
}

public class ItemPrice
{
    public int value;
    public float price;
    public bool hidden;

    public ItemPrice(int value, float price, bool hidden = false)
    {
        this.value = value;
        this.price = price;
        this.hidden = hidden;
    }
}

public class PartnerConfig
{
    public DictionaryFixed<PurchaseKind, ItemPrice> prices;
    public bool isFriendsSupported;
    public bool canLoginWithFb;
    public bool canLoginWithOk;
    public bool canLoginWithGoogle;
    public bool canShare;
    public bool autoShare;
    public bool enabledLeaderboards;
}

public static class PartnerSetup
{
    /// <summary>
    /// Flags not set here, such as canLoginWithFb, canLoginWithOk and autoShare, stay false. Only
    /// rubies_1000 is marked hidden.
    /// </summary>
    public static readonly PartnerConfig currentPartnerConfig = new PartnerConfig
    {
        prices = new DictionaryFixed<PurchaseKind, ItemPrice>
        {
            { PurchaseKind.no_ads, new ItemPrice(1, 1.99f) },
            { PurchaseKind.premium_account, new ItemPrice(1, 4.99f) },
            { PurchaseKind.rubies_50, new ItemPrice(50, 0.99f) },
            { PurchaseKind.rubies_120, new ItemPrice(120, 1.99f) },
            { PurchaseKind.rubies_300, new ItemPrice(300, 4.99f) },
            { PurchaseKind.rubies_1000, new ItemPrice(1000, 9.99f, true) },
        },
        isFriendsSupported = true,
        canLoginWithGoogle = true,
        canShare = true,
        enabledLeaderboards = true,
    };

    /// <summary>
    /// The social network the player's account belongs to.
    /// </summary>
    public static string partner
    {
        // "DUA" is the name used when there is no payment service.
        get { return The.paymentService != null ? The.paymentService.GetPartnerName() : "DUA"; }
    }
}

public static class Payments
{
    /// <summary>
    /// newValue is the total after the purchase and is what gets stored. value, the amount bought,
    /// is only logged.
    /// </summary>
    public static void PurchaseMade(PurchaseKind type, int newValue, int value)
    {
        Debug.Log("Purchase made: " + type + " +" + value);
        switch (type)
        {
            case PurchaseKind.premium_account:
                Wealth.Set(WealthType.PREMIUM_ACCOUNT, newValue, TransactionType.Purchase);
                break;
            case PurchaseKind.no_ads:
                Wealth.Set(WealthType.NO_ADS, newValue, TransactionType.Purchase);
                break;
            // Every rubies_* kind lands here, and only rubies notify the resource listeners.
            default:
                Wealth.Set(WealthType.RUBIES, newValue, TransactionType.Purchase);
                GuiBase.UpdateResourceListeners(ResourceType.Ruby, "Purchase");
                break;
        }
    }

    public static int GetItemValue(PurchaseKind type)
    {
        // Every PurchaseKind has an entry in the config, so a defined kind always finds its price.
        // A value outside the enum throws KeyNotFoundException.
        return PartnerSetup.currentPartnerConfig.prices[type].value;
    }

    public static float GetItemPriceFloat(PurchaseKind type)
    {
        return PartnerSetup.currentPartnerConfig.prices[type].price;
    }
}
