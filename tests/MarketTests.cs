// Jobs 12-17: the market popup and its ways to unlock cars, and the rules they rest on.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test opens its own run through OpenMarket inside a using block. Play keeps prefs in its own
/// temporary file and deletes it on Dispose, so bought cars and rubies from one test never reach
/// the next.
/// </summary>
public class MarketTests
{
    /// <summary>
    /// The random unlock tests treat these five as the pool the draw picks from. Marking four of
    /// them loaded leaves exactly one possible result.
    /// </summary>
    static readonly string[] RubyCars = { "CarRed", "CarLightning", "CarPolice", "CarRetro", "CarSport" };

    // The menu of a first run with the consent answered, the given rubies and the market open.
    static Play OpenMarket(int rubies = 0, Action setPrefs = null)
    {
        // FirstStart runs this callback after setting the tutorial flag and before the scene first
        // loads, so the market opens with these rubies already in place.
        return Play.FirstStart(() =>
        {
            // Currency is kept as a string and written with the invariant culture, so it reads
            // back the same under any locale.
            PlayerPrefs.SetString("Currency", rubies.ToString(CultureInfo.InvariantCulture));
            // Runs after Currency is written, so a test may also override the rubies here.
            setPrefs?.Invoke();
        }).Do("call MenuButtons.OnMarketButtonTap", "wait 1");
    }

    /// <summary>
    /// First throws when no car has the key, so a misspelled key fails the test at once instead of
    /// passing a null along.
    /// </summary>
    static CarSetup Car(string key) => CarUserDataManager.Instance.carDetails.List.First(c => c.Key == key);

    // The market row of a car: one row per car, in the list's order.
    static string Tap(string key, string method) =>
        $"call MarketCarItem#{CarUserDataManager.Instance.carDetails.List.FindIndex(c => c.Key == key) + 1}.{method}";

    static double Rubies => CarUserDataManager.Instance.Currency;

    [Fact]
    public void MarketListsEveryCarAndKeepsTheSelectedOne()
    {
        using var play = OpenMarket();
        // Show clears the output before dumping the scene, so each call sees only the current
        // state.
        Assert.Contains("popup: PopupMarket", play.Show());
        // One row per car in the list is what lets Tap reach a car's row as its list index plus
        // one.
        Assert.Equal(CarUserDataManager.Instance.carDetails.List.Count, UnityEngine.Object.FindObjectsOfType<MarketCarItem>().Length);
        // 500 is the ruby price the buy tests rest on: 600 minus 500 leaves 100, and 499 is one
        // short.
        Assert.Contains("priceText: x 500", play.Show());

        play.Do(Tap("CarBlue", "SelectButtonPressed"), "call PopupMarket.CloseButtonPressed", "wait 1");

        Assert.DoesNotContain("popup: PopupMarket", play.Show());
        // The selection is both saved in prefs and applied to the player's car once the popup
        // closes.
        Assert.Equal(Car("CarBlue").Id, PlayerPrefs.GetInt("SelectedCarId"));
        Assert.Equal("CarBlue", CarFactory.Instance.PlayerCar.CarDetails.Key);
    }

    [Fact]
    public void BuyingACarSpendsRubiesAndSelectsIt()
    {
        using var play = OpenMarket(600);
        play.Do(Tap("CarRed", "BuyButtonPressed"), "wait 1");

        Assert.Equal(100, Rubies);
        // An unlock is kept as the car key plus "Loaded" set to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("CarRedLoaded"));
        Assert.Equal(Car("CarRed").Id, CarUserDataManager.Instance.SelectedCarId);
    }

    [Fact]
    public void TooFewRubiesBuyNothing()
    {
        using var play = OpenMarket(499);
        // There is no wait here, so the Error sound must already exist straight after the tap.
        play.Do(Tap("CarRed", "BuyButtonPressed"));

        Assert.Contains(UnityEngine.Object.FindObjectsOfType<SoundObject>(), s => s.Clip.name == "Error");
        Assert.Equal(499, Rubies);
        Assert.False(Car("CarRed").IsUnlocked);
        // The selection stays at 0, as at the start of the run, so a failed buy selects nothing.
        Assert.Equal(0, CarUserDataManager.Instance.SelectedCarId);
    }

    [Fact]
    public void RandomUnlockTakesTheLastLockedRubyCarThenHides()
    {
        // With 1500 rubies and four of the five ruby cars loaded, CarRetro is the only car the
        // draw can give, whatever the random state.
        using var play = OpenMarket(1500, () =>
        {
            foreach (var key in RubyCars.Where(k => k != "CarRetro")) PlayerPrefs.SetInt(key + "Loaded", 1);
        });
        play.Do("call MarketHandler.UnlockRandomPressed", "wait 1");

        Assert.True(Car("CarRetro").IsUnlocked);
        // CarTaxi is a video car, outside the ruby pool, so the draw leaves it alone.
        Assert.False(Car("CarTaxi").IsUnlocked);
        // 1500 spent down to exactly 0 pins the random unlock's price at 1500.
        Assert.Equal(0, Rubies);
        var randomButton = (MarketBuyButton)SceneWiring.Get(Play.Find<MarketHandler>(), "unlockRandomButton");
        // SceneWiring reads the handler's unlockRandomButton field, and the button hides once no
        // ruby car is left locked.
        Assert.False(randomButton.gameObject.activeSelf);
    }

    [Fact]
    public void RandomUnlockWithTooFewRubiesSpendsNothing()
    {
        // One ruby below the 1500 price.
        using var play = OpenMarket(1499);
        play.Do("call MarketHandler.UnlockRandomPressed", "wait 1");

        Assert.Equal(1499, Rubies);
        Assert.DoesNotContain(RubyCars, key => Car(key).IsUnlocked);
    }

    [Fact]
    public void EachVideoCountsOneView()
    {
        using var play = OpenMarket();
        play.Do(Tap("CarTaxi", "VideoButtonPressed"), "wait 1");

        Assert.Contains(play.Log, l => l.StartsWith("Ad: rewarded video shown"));
        // One rewarded video adds one to the car's kept count. The remaining "x 2" shows that
        // three views are needed.
        Assert.Equal(1, PlayerPrefs.GetInt("CarTaxiAccumulatedValue"));
        Assert.False(Car("CarTaxi").IsUnlocked);
        Assert.Contains("videoText: x 2", play.Show());
    }

    [Fact]
    public void TheLastNeededVideoUnlocksTheCar()
    {
        // Starting from 2 kept views, this single video reaches the three needed, so the car
        // unlocks and is selected.
        using var play = OpenMarket(0, () => PlayerPrefs.SetInt("CarTaxiAccumulatedValue", 2));
        play.Do(Tap("CarTaxi", "VideoButtonPressed"), "wait 1");

        Assert.Equal(1, PlayerPrefs.GetInt("CarTaxiLoaded"));
        Assert.Equal(Car("CarTaxi").Id, CarUserDataManager.Instance.SelectedCarId);
    }

    [Fact]
    public void SocialLinkOpensAndUnlocks()
    {
        using var play = OpenMarket();
        play.Do(Tap("CarInstagram", "InstagramButtonPressed"), "wait 1");

        // The exact link opened is read from the log.
        Assert.Contains("OpenURL: instagram://user?username=examplepublisher", play.Log);
        Assert.True(Car("CarInstagram").IsUnlocked);
        Assert.Equal(Car("CarInstagram").Id, CarUserDataManager.Instance.SelectedCarId);
        Assert.DoesNotContain(play.Log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void VipCarsStayLockedWhileTheStoreAnswersUnpaid()
    {
        using var play = OpenMarket();
        play.Do(Tap("CarVIP", "VIPButtonPressed"), "wait 1");
        Assert.Contains("popup: PopupVIP", play.Show());

        // The store answers unpaid, so the purchase is refused; the popup is then closed by hand.
        play.Do("call PopupVIP.OnPurchaseButtonTap", "wait 1", "call PopupVIP.CloseButtonPressed", "wait 1");

        Assert.Contains(play.Log, l => l.StartsWith("Store: purchase refused"));
        Assert.DoesNotContain("popup: PopupVIP", play.Show());
        // All three VIP cars stay locked after the refused purchase.
        Assert.All(new[] { "CarVIP", "CarVIPNeon", "CarVIPRainbow" }, key => Assert.False(Car(key).IsUnlocked));
    }

    // Ten bonus videos a window; the count starts again once MarketRewardButtonResetSeconds have passed.
    [Fact]
    public void MarketBonusAllowsTenAWindow()
    {
        using var play = OpenMarket(0, () =>
        {
            // Nine awards with the window stamped now leaves exactly one bonus in this window.
            PlayerPrefs.SetInt("TimesAwarded", 9);
            // The timestamp is kept as UTC file-time ticks written as a string.
            PlayerPrefs.SetString("Timestamp", DateTime.UtcNow.ToFileTimeUtc().ToString());
        });
        var bonus = Assert.Single(UnityEngine.Object.FindObjectsOfType<RubyBonusButton>());
        // The one bonus button in the scene must be the one wired into the popup's rubyBonusButton
        // field.
        Assert.Same(SceneWiring.Get(Play.Find<PopupMarket>(), "rubyBonusButton"), bonus);

        // Tapped directly rather than through a console command; the wait then lets the reward
        // arrive.
        bonus.OnTap();
        play.Do("wait 2");

        // One bonus gives 20 rubies from a start of 0.
        Assert.Equal(20, Rubies);
        Assert.Equal(10, PlayerPrefs.GetInt("TimesAwarded"));
        // Reaching ten awards removes the button from the scene.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<RubyBonusButton>());

        var reset = GameManager.Instance.GameSettings.MarketRewardButtonResetSeconds;
        // Moving the stamp back by the reset time plus one second puts the window just past its
        // end.
        PlayerPrefs.SetString("Timestamp", DateTime.UtcNow.AddSeconds(-reset - 1).ToFileTimeUtc().ToString());
        // The market is closed and reopened so it checks the window again.
        play.Do("call PopupMarket.CloseButtonPressed", "call MenuButtons.OnMarketButtonTap", "wait 1");

        bonus = (RubyBonusButton)SceneWiring.Get(Play.Find<PopupMarket>(), "rubyBonusButton");
        Assert.True(bonus.gameObject.activeSelf);
        // The new window restarts the count at 0 and shows the button again.
        Assert.Equal(0, PlayerPrefs.GetInt("TimesAwarded"));
    }
}
