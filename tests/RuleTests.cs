/*
 * Checks game rules by seeding saved values with Save, starting a GM, driving it with text
 * commands through Do, and reading UI text and button state. Helpers such as Save, Start, Do, Text
 * and Clickable come from GameTest. Some cases call game methods directly, or reach the private
 * collision handler through reflection, to test hit timing and splitting.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths that play rests on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void AnUpgradeCostingMoreThanTheMoneyIsRefused()
    {
        Save("Money", "40");
        GM gm = Start();
        Assert.StartsWith("refused: SpeedUp is not interactable", Do("click SpeedUp"));
        // After Do reports the refusal, the upgrade methods are also called directly. Money stays
        // 40 and the shown values stay 10 and 1, so the methods refuse too, not just the button.
        gm.GearSpeedUp();
        gm.MarketingUp();
        Assert.Equal(40UL, Money(gm));
        Assert.Equal("10", Text("SpeedValue"));
        Assert.Equal("1", Text("MarketingValue"));
    }

    [Fact]
    public void TheLastLevelOfATableShowsMaxAndStopsItsButton()
    {
        // Save takes key and value pairs. Marketing at level 5 is already at the end of its table,
        // while speed at 6 needs one more click to reach it and show 24.
        Save("Money", "1000000", "MarketingLevel", 5, "SpeedLevel", 6);
        Start();
        Assert.Equal("MAX", Text("MarketingCost"));
        Assert.False(Clickable("MarketingUp"));
        Do("click SpeedUp");
        Assert.Equal("MAX", Text("SpeedCost"));
        Assert.Equal("24", Text("SpeedValue"));
        Assert.False(Clickable("SpeedUp"));
    }

    [Fact]
    public void TheToothUpgradeWaitsForThePlayerLevel()
    {
        Save("Money", "100000", "ToothLevel", 1, "Level", 3);
        Start();
        // Money is ample, but the cost shows a level requirement and the button stays off.
        // Restarting with Level 4 enables it.
        Assert.Equal("5 Level", Text("ToothCost"));
        Assert.False(Clickable("ToothUp"));
        Save("Level", 4);
        Start();
        Assert.True(Clickable("ToothUp"));
    }

    [Fact]
    public void MoneyIsShownWithThousandsSeparatorsAndShortWithItsUnit()
    {
        // Each entry is raw money, full text and short text, split on spaces. 123456 shows 123.4k,
        // not 123.5k, so the short form cuts extra digits rather than rounding.
        foreach (var shown in new[] { "12 12 12", "123456 123,456 123.4k", "1234567 1,234,567 1.2m", "9876543210 9,876,543,210 9.8b", "1234567890123 1,234,567,890,123 1.2t" })
        {
            string[] expected = shown.Split(' ');
            Save("Money", expected[0]);
            Start();
            Assert.Equal("$ " + expected[1], Text("Money"));
            Assert.Equal(expected[2], Text("MoneyShort"));
        }
    }

    [Fact]
    public void AwayTimeBelowTheMinimumPaysNothingAndAboveTheMaximumIsCapped()
    {
        Save("Earned0", "30000", "Earned1", "30000", "Earned2", "30000");
        // With minAwayTime at 100, an immediate focus off and on is too short to open the away
        // panel.
        GM gm = Start(g => g.minAwayTime = 100);
        Do("focus off");
        Do("focus on");
        Assert.False(Find("AwayPanel").activeSelf);

        gm.minAwayTime = 0;
        gm.maxAwayTime = 0;
        Do("focus off");
        // With both limits at zero, the 1100 ms sleep gives a nonzero absence, which now opens the
        // panel and pays $ 10.
        System.Threading.Thread.Sleep(1100);
        Do("focus on");
        Assert.True(Find("AwayPanel").activeSelf);
        Assert.Equal("$ 10", Text("AwayMoney"));
    }

    [Fact]
    public void ALevelTwoSquareSplitsIntoThreeLevelOnePiecesAndALevelZeroSquareNeverSplits()
    {
        GM gm = Start();
        Square big = gm.squarePool2.Allocate(new Vector3(0, 20, 0), Quaternion.identity).GetComponent<Square>();
        Square small = gm.squarePool.Allocate(new Vector3(5, 20, 0), Quaternion.identity).GetComponent<Square>();
        int pieces = ActivePieces(1);
        // The level 2 square survives the first two crushes and goes inactive on the third,
        // leaving three more active level 1 squares. The level 0 square is crushed each pass and
        // once more after the loop, yet stays active.
        for (int x = 0; x != 3; x++)
        {
            Assert.True(big.gameObject.activeSelf);
            big.Crush();
            small.Crush();
        }
        Assert.False(big.gameObject.activeSelf);
        Assert.Equal(pieces + 3, ActivePieces(1));
        small.Crush();
        Assert.True(small.gameObject.activeSelf);
    }

    private static int ActivePieces(int level)
    {
        // FindObjectsOfType returns only active objects, so recycled squares are not counted.
        return UnityEngine.Object.FindObjectsOfType<Square>().Count(s => s.level == level);
    }

    [Fact]
    public void AToothCannotHitTheSameSquareAgainWithinTheInvulnerableTime()
    {
        GM gm = Start();
        Square square = gm.squarePool1.Allocate(new Vector3(0, 200, 0), Quaternion.identity).GetComponent<Square>();
        Collider2D tooth = Find("GearLeft").GetComponent<Gear>().tooths[0].GetComponent<Collider2D>();
        // The collision is built through a non-public constructor from the tooth collider and a
        // vector, so the handler can be invoked without physics.
        var hit = (Collision2D)Activator.CreateInstance(typeof(Collision2D), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { tooth, new Vector2(0, 20) }, null);
        MethodInfo collide = typeof(Square).GetMethod("OnCollisionEnter2D", BindingFlags.Instance | BindingFlags.NonPublic);
        collide.Invoke(square, new object[] { hit });
        collide.Invoke(square, new object[] { hit });
        // Two immediate hits cost only one hp. The second lands inside the invulnerable time, and
        // after waiting 0.6 the next hit counts.
        Assert.Equal(2, square.hp);
        Do("wait 0.6");
        collide.Invoke(square, new object[] { hit });
        Assert.Equal(1, square.hp);

        // Only the pieces of the square that this hit crushes take its push; a crushed rare square leaves none.
        Do("wait 0.6");
        collide.Invoke(square, new object[] { hit });
        // Three pieces sit above y 150 and carry this tooth in their toothList.
        Square[] pieces = UnityEngine.Object.FindObjectsOfType<Square>().Where(s => s.toothList.Contains(tooth) && s.transform.position.y > 150).ToArray();
        Assert.Equal(3, pieces.Length);
        Square rare = gm.squareRarePool.Allocate(new Vector3(5, 20, 0), Quaternion.identity).GetComponent<Square>();
        rare.hp = 1;
        collide.Invoke(rare, new object[] { hit });
        Assert.False(rare.gameObject.activeSelf);
        // The rare square is crushed at hp 1 and leaves no pieces, so each earlier piece still
        // holds the tooth exactly once.
        Assert.All(pieces, p => Assert.Single(p.toothList));
    }

    [Fact]
    public void PowerLessensEachSlowDownStepAndTheSlowDownStopsAtItsFloor()
    {
        Save("PowerLevel", 5);
        GM gm = Start();
        SpeedDown speedDown = Find("SlowDownZone").GetComponent<SpeedDown>();
        Collider2D square = gm.squarePool2.Allocate(new Vector3(0, 30, 0), Quaternion.identity).GetComponent<Collider2D>();
        speedDown.interval = 0;
        speedDown.downSpeed = 100;
        speedDown.tooth = 1;
        speedDown.squareList.Clear();
        speedDown.squareList.Add(square);
        EngineLoop.Frame();
        // With one square and interval 0, one frame gives 1 - 0.1 × (1 - 0.5) = 0.95.
        Assert.Equal(1 - 0.1f * (1 - 10 * 0.05f), speedDown.current, 4);
        // Forty more entries for the same square push current down to its floor of 0.2.
        speedDown.squareList.AddRange(Enumerable.Repeat(square, 40));
        EngineLoop.Frame();
        Assert.Equal(0.2f, speedDown.current);
    }

    [Fact]
    public void RecyclingAnObjectWithoutAPoolLogsAnError()
    {
        Start();
        TextWriter error = Console.Error;
        var log = new StringWriter();
        // The finally block restores Console.Error so later output is not captured.
        Console.SetError(log);
        try
        {
            new GameObject("Stray").Recycle2Pool();
        }
        finally
        {
            Console.SetError(error);
        }
        // The logged message includes the name of the object, Stray.
        Assert.Contains("没有找到池:Stray", log.ToString());
    }
}
