/*
 * Plays the game as a player would. Each fact may write progress into its own save folder, starts
 * the example's scene, and drives it with Player commands such as click, wait, quit and focus. It
 * then checks shown texts, private GM fields read by reflection, gear state and the analytics
 * events logged. Facts run one at a time, as the base assembly disables parallelization, and each
 * save folder is deleted on Dispose. Several facts shorten GM's timers in the Start callback so
 * that timed events come within seconds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Each thing a player does, played from the example's start.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartRestoresSavedProgressAndQuitSavesIt()
    {
        // Money is given as a string and the rest as ints, and Save picks SetString or SetInt by
        // that type; the stored Level 2 is expected to show as "Level 3".
        Save("Level", 2, "Money", "5000", "SpeedLevel", 3, "ToothLevel", 1, "GearIndex", 1);
        GM gm = Start();
        Gear gear = Find("GearLeft").GetComponent<Gear>();
        Assert.Equal("Level 3", Text("Level"));
        Assert.Equal("$ 5,000", Text("Money"));
        Assert.Equal("16", Text("SpeedValue"));
        Assert.Equal(6, gear.tooths.Count);
        // The tooth colour is the gearCongif entry picked by the saved GearIndex of 1.
        Assert.Equal(gm.gearCongif[1].toothColor, gear.tooths[0].GetComponent<SpriteRenderer>().color);

        // One SpeedUp click raises the shown value from 16 to 18 and costs 700, taking 5000 to
        // 4300; the second Start reads the same save folder, so this proves that quit wrote it.
        Do("click SpeedUp");
        Assert.Null(Do("quit"));
        Start();
        Assert.Equal("18", Text("SpeedValue"));
        Assert.Equal("$ 4,300", Text("Money"));
    }

    [Fact]
    public void SquaresAreCrushedAndTheirPiecesPay()
    {
        GM gm = Start();
        // WaitFor advances a second at a time, at most 40 times, first until some square reaches
        // level 0 and then until money is above zero.
        Assert.True(WaitFor(() => UnityEngine.Object.FindObjectsOfType<Square>().Any(s => s.level == 0), 40));
        Assert.True(WaitFor(() => Money(gm) > 0, 40));
        ulong money = Money(gm);
        Do("wait 20");
        Assert.True(Money(gm) > money);
    }

    [Fact]
    public void EachUpgradeCostsItsPriceAndRaisesItsLevel()
    {
        Save("Money", "100000");
        GM gm = Start();
        Gear gear = Find("GearLeft").GetComponent<Gear>();
        // Each entry is name, next cost text and value text, with '_' standing for a space, so
        // "Tooth 5_Level 6" expects the cost text "5 Level"; the cost is read after the click, so
        // it is the next price, not the one paid.
        foreach (var up in new[] { "Speed 120 12", "Gravity 150 12", "Power 200 2", "Tooth 5_Level 6", "ToothSize 200 12", "Marketing 600 2" })
        {
            string[] expected = up.Split(' ');
            Do("click " + expected[0] + "Up");
            Assert.Equal(expected[1].Replace('_', ' '), Text(expected[0] + "Cost"));
            Assert.Equal(expected[2], Text(expected[0] + "Value"));
        }
        // The prices actually paid are 50, 60, 80, 100, 60 and 150, 500 in all, leaving 99,500.
        Assert.Equal(100000UL - 50 - 60 - 80 - 100 - 60 - 150, Money(gm));
        // gear.speed is the shown speed value 12 multiplied by 6.
        Assert.Equal(12 * 6f, gear.speed);
        // The gravity value 12 appears as the world's downward gravity of -12.
        Assert.Equal(-12, Physics2D.gravity.y);
        Assert.Equal(6, gear.tooths.Count);
        // After one ToothSize upgrade the sixth tooth's scale is 1.2, compared to three decimals.
        Assert.Equal(1.2f, gear.tooths[5].transform.localScale.x, 3);
        Assert.Equal(2, gm.marketing);
    }

    [Fact]
    public void LevelUpOpensWhenTheSliderIsFullAndItsPanelPays()
    {
        GM gm = Start();
        Assert.False(Clickable("LevelUp"));
        Do("click Skins");
        Do("wait 0.1");
        // The lock text is found by its content and kept, because the level up destroys it and the
        // end of the test checks the stale object.
        UnityEngine.UI.Text lockText = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.text == "Reach level 2!");
        // About 31 seconds of play fill the slider; before that LevelUp is not clickable.
        Do("wait 31");
        Assert.True(Clickable("LevelUp"));
        Do("click LevelUp");
        Assert.Equal("Level 2", Text("Level"));
        Assert.True(Find("LevelUpPanel").activeSelf);
        Assert.False(Clickable("LevelUp"));
        ulong money = Money(gm), bonus = Field<ulong>(gm, "levelUpBonusMoney");
        Assert.True(bonus > 0);
        Do("click LevelUpCollect");
        Assert.Equal(money + bonus, Money(gm));
        Assert.False(Find("LevelUpPanel").activeSelf);

        // The lock text that the level up destroyed no longer follows the language.
        SimpleLocalization.Instance.SetLanguage(SystemLanguage.ChineseSimplified);
        Assert.Equal("等级 2", Text("Level"));
        Assert.Equal("Reach level 2!", lockText.text);
    }

    [Fact]
    public void AnUnlockedSkinRecoloursTheTeethAndALockedOneIsRefused()
    {
        // At saved Level 1, skin 2 is locked and its panel names level 3.
        Save("Level", 1);
        GM gm = Start();
        Do("click Skins");
        Do("wait 0.1");
        Assert.Equal("Reach level 3!", Text("Lock"));
        // Do returns a refusal string, not an exception, when the toggle is not interactable.
        Assert.StartsWith("refused: GearToggle 2 is not interactable", Do("click GearToggle 2"));
        Do("click GearToggle 1");
        Assert.False(Find("SkinPanel").activeSelf);
        Gear gear = Find("GearRight").GetComponent<Gear>();
        Assert.All(gear.tooths, t => Assert.Equal(gm.gearCongif[1].toothColor, t.GetComponent<SpriteRenderer>().color));
        Assert.Contains("Chose_Skin ID=1", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void ABoosterMultipliesUntilItsTimeEnds()
    {
        GM gm = Start();
        // Booster2 is not clickable while it runs; Booster3 takes over, so Booster2 can be clicked
        // again and one unit of money pays 3.
        Do("click Booster2");
        Assert.Equal("x2", Text("BoosterHintText"));
        Assert.False(Clickable("Booster2"));
        Do("click Booster3");
        Assert.Equal("x3", Text("BoosterHintText"));
        Assert.True(Clickable("Booster2"));
        ulong money = Money(gm);
        gm.GetMoney(1);
        Assert.Equal(money + 3, Money(gm));
        Do("wait 1");
        Assert.Equal("2 : 58", Text("Booster3Time"));
        // After 179 seconds of waiting the x3 booster still holds; by 181 it has ended, its hint
        // is hidden and its button is back.
        Do("wait 178");
        Assert.Equal(3, gm.booster);
        Do("wait 2");
        Assert.Equal(1, gm.booster);
        Assert.False(Find("BoosterHint").activeSelf);
        Assert.True(Clickable("Booster3"));
    }

    [Fact]
    public void TappingDoublesTheGearsSpeedForAWhile()
    {
        Start();
        Gear gear = Find("GearLeft").GetComponent<Gear>();
        float normal = gear.turn.z;
        // The turn rate is doubled 0.02 seconds after the tap and back to normal 0.6 seconds
        // later, compared to four decimals.
        Do("click Tap");
        Do("wait 0.02");
        Assert.Equal(2 * normal, gear.turn.z, 4);
        Assert.Contains("Click_DoubleSpeed", FirebaseAnalytics.LoggedEvents);
        Do("wait 0.6");
        Assert.Equal(normal, gear.turn.z, 4);
    }

    [Fact]
    public void SquaresOnTheGearsSlowThemDown()
    {
        Start();
        SpeedDown speedDown = Find("SlowDownZone").GetComponent<SpeedDown>();
        Gear gear = Find("GearLeft").GetComponent<Gear>();
        float full = gear.turn.z;
        // Up to 60 seconds are allowed for squares to bring SpeedDown.current below 0.9.
        Assert.True(WaitFor(() => speedDown.current < 0.9f, 60));
        Assert.True(gear.turn.z < full);
    }

    [Fact]
    public void TheBonusAppearsOnItsTimerAndPaysTwiceWhenAsked()
    {
        // With both bonus times set to 2 the bonus appears after exactly two seconds; before that
        // the click is refused.
        GM gm = Start(g => g.bonusMinTime = g.bonusMaxTime = 2);
        Assert.StartsWith("refused: Bonus is not active", Do("click Bonus"));
        Do("wait 2");
        Do("click Bonus");
        Assert.True(Find("BonusPanel").activeSelf);
        Assert.False(Find("Bonus").activeSelf);
        ulong money = Money(gm), bonus = Field<ulong>(gm, "bonusMoney");
        Assert.Equal("$ " + bonus, Text("BonusMoney"));
        // BonusCollect2 pays twice bonusMoney.
        Do("click BonusCollect2");
        Assert.Equal(money + 2 * bonus, Money(gm));
        Assert.Contains("Click_Collect2 Type=Bonus", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void TheRareSquareOpensItsPanelWhenClicked()
    {
        // With both rare times at 1, the output of the next 0.1-second wait names the RareSquare.
        GM gm = Start(g => g.rareMinTime = g.rareMaxTime = 1);
        Do("wait 1");
        Assert.Contains("RareSquare", Do("wait 0.1"));
        Do("click RareSquare");
        Assert.True(Find("RarePanel").activeSelf);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Square>(), s => s.isRare);
        ulong money = Money(gm), rare = Field<ulong>(gm, "rareMoney");
        Do("click RareCollect");
        Assert.Equal(money + rare, Money(gm));
        Assert.Contains("Click_Special", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void TimeAwayPaysWhatWasEarnedMeanwhile()
    {
        // minAwayTime 0 lets an absence of about a second open the away panel; the test sleeps the
        // thread because the absence is measured in real time, not game time.
        Save("Earned0", "30000", "Earned1", "30000", "Earned2", "30000");
        GM gm = Start(g => g.minAwayTime = 0);
        Do("focus off");
        Thread.Sleep(1100);
        Do("focus on");
        Assert.True(Find("AwayPanel").activeSelf);
        ulong money = Money(gm), away = Field<ulong>(gm, "m_awayMoney");
        Assert.True(away >= 300);
        Do("click AwayCollect");
        Assert.Equal(money + away, Money(gm));
    }

    [Fact]
    public void LosingFocusSaves()
    {
        Save("Money", "777");
        Start();
        Do("click SpeedUp");
        Do("focus off");
        // Losing focus writes the prefs file, one tab-separated pair per line: 777 less the 50 for
        // the first speed upgrade gives 727.
        Assert.Contains("Money\t727", File.ReadAllLines(Path.Combine(m_save, "PlayerPrefs.txt")));
        Assert.Contains("SpeedLevel\t1", File.ReadAllLines(Path.Combine(m_save, "PlayerPrefs.txt")));
    }

    [Fact]
    public void SharingWritesTheScreenshotAndOpensTheShareBonus()
    {
        GM gm = Start();
        // The reference time is set a second before the click, so the file's write time is allowed
        // a second's slack.
        DateTime clicked = DateTime.UtcNow.AddSeconds(-1);
        Do("click Share");
        Do("wait 0.02");
        // Single requires exactly one ScreenShot.jpg under that folder.
        string shot = Directory.GetFiles("/sdcard/DCIM", "ScreenShot.jpg", SearchOption.AllDirectories).Single();
        Assert.True(File.GetLastWriteTimeUtc(shot) >= clicked);
        // FF D8 is the start-of-image marker that every JPEG file begins with.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(shot).Take(2));
        Assert.True(Find("SharePanel").activeSelf);
        ulong money = Money(gm);
        Do("click ShareCollect");
        Assert.Equal(money + gm.shareMoney, Money(gm));
    }

    [Fact]
    public void RemovingAdsTakesAPaidPurchaseAndTheStoreHereNeverPays()
    {
        GM gm = Start();
        // The store set up by default never pays, so neither buying nor restoring removes the ads.
        Do("click RemoveAdsButton");
        Do("click Restore");
        Assert.False(gm.NoAds());

        var purchaser = UnityEngine.Object.FindObjectOfType<Purchaser>();
        try
        {
            var paid = new PaidStore(purchaser);
            // PaidStore serves as both the controller and the extension provider.
            purchaser.OnInitialized(paid, paid);
            Do("click RemoveAdsButton");
            Assert.True(gm.NoAds());
            Assert.StartsWith("refused: nothing to click", Do("click RemoveAdsButton"));
        }
        finally
        {
            // Re-initialising with the default builder puts back the store that never pays, so
            // later facts are not affected even if an assertion fails.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            UnityPurchasing.Initialize(purchaser, builder.AddProduct(Purchaser.kProductIDRemoveAD, ProductType.NonConsumable));
        }
        // The purchase outlives a restart.
        Assert.True(Start().NoAds());
    }

    /// <summary>A store that takes payment, played by the tests alone.</summary>
    private class PaidStore : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener m_listener;

        public PaidStore(IStoreListener listener)
        {
            m_listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection(new[] { new Product(Purchaser.kProductIDRemoveAD, ProductType.NonConsumable, "$1") });

        public void InitiatePurchase(Product product)
        {
            // Every purchase succeeds at once by reporting it straight to the listener.
            m_listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // No extensions are offered; default(T) is returned for any type.
            return default(T);
        }
    }

    [Fact]
    public void TextsFollowTheShippedLanguageAndFallBackToEnglish()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            Start();
            Assert.Equal("等级 1", Text("Level"));
            // Under fr-FR the level text is expected in English.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Start();
            Assert.Equal("Level 1", Text("Level"));
        }
        finally
        {
            // The UI culture belongs to the thread, so it is put back for the facts that follow.
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void PoolsAllocateRecycleReleaseAndDestroy()
    {
        Start();
        GameObject prefab = Resources.AddPrefab("Crate");
        // The pool starts with two crates; one allocation leaves one, and recycling brings back
        // two, deactivated and taken off the parent.
        GameObjectPool pool = GameObjectPoolManagerHelper.CreatePool(prefab, 2);
        Transform parent = Find("Canvas").transform;
        GameObject crate = GameObjectPoolManagerHelper.Allocate("Crate", new Vector3(1, 2, 0), Quaternion.identity, parent);
        Assert.True(crate.activeSelf);
        Assert.Equal(parent, crate.transform.parent);
        Assert.Equal(2f, crate.transform.position.y);
        Assert.Equal(1, pool.Count);
        crate.Recycle2Pool();
        Assert.False(crate.activeSelf);
        Assert.NotEqual(parent, crate.transform.parent);
        Assert.Equal(2, pool.Count);

        var manager = MonoSingletonProperty<GameObjectPoolManager>.Instance;
        Assert.Same(pool, manager.GetPool("Crate"));
        manager.ReleasePool("Crate");
        // ReleasePool destroys the pooled crate, so the engine's null comparison now holds for it.
        Assert.True(crate == null);
        manager.DestroyPool("Crate");
        Assert.Null(manager.GetPool("Crate"));
        Assert.Null(manager.Allocate("Crate"));

        var safe = new SafeObjectPool<Counter>();
        // Recycling calls OnRecycled once and the next allocation hands back the same instance.
        Counter counter = safe.Allocate();
        safe.Recycle(counter);
        Assert.Equal(1, counter.recycled);
        Assert.Same(counter, safe.Allocate());
    }

    private class Counter : IPoolAble
    {
        public int recycled;

        public void OnRecycled()
        {
            recycled++;
        }
    }

    [Fact]
    public void ClicksAndTheStartRecordTheirEvents()
    {
        // The event logs are static and keep filling across facts, so both are emptied first.
        FirebaseAnalytics.LoggedEvents.Clear();
        Umeng.Analytics.LoggedEvents.Clear();
        Save("Money", "1000");
        Start();
        Do("click SpeedUp");
        // Open_Game is expected twice from one start.
        Assert.Equal(new[] { "Open_Game", "Open_Game", "Click_Speed Level=1" }, FirebaseAnalytics.LoggedEvents);
        Assert.StartsWith("Start ", Umeng.Analytics.LoggedEvents[0]);
        Assert.Equal(new[] { "StartLevel Open_Game", "Click_Speed 1" }, Umeng.Analytics.LoggedEvents.Skip(1));
    }
}
