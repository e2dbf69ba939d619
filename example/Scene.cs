/*
 * Builds the whole playable scene in code. Build first resets the engine and the Panels list and
 * registers the prefabs with Resources. It then creates every object under an inactive root, plus
 * a separate inactive GM object. Buttons are wired to the scripts' public methods through
 * UnityEvent listeners, and GM's and Square's fields are filled either directly or by reflection
 * through Set. Build sets the tuning last and activates the root and then GM. Panel adds each
 * panel it makes to Panels, which Player.Screen reads to tell which panels are open.
 */
using System.Collections.Generic;
using System.Reflection;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the game's scene in code, as the engine would load it: the gears and zones, the UI wired to the
    /// scripts' public handlers as the scene's listeners would be, the tuning, and the prefabs for Resources.
    /// </summary>
    public static class Scene
    {
        /// <summary>The panels the screen tells open or closed.</summary>
        public static readonly List<GameObject> Panels = new List<GameObject>();

        /// <summary>Clears the engine and builds the scene, saving into saveFolder; the scripts start in the first frame.</summary>
        public static GM Build(string saveFolder)
        {
            // Both are cleared, so a second Build leaves none of the previous scene's objects or
            // panels behind for Player to click or list.
            EngineLoop.Clear();
            Panels.Clear();
            // Set before any component exists, so the save folder is already in place when the
            // scripts start in the first frame.
            Application.persistentDataPath = saveFolder;
            BuildPrefabs();

            var root = new GameObject("Scene");
            // The root stays inactive until the end of Build, so nothing under it is active in the
            // hierarchy while its fields are still being wired.
            root.SetActive(false);
            // GM starts last: its Start reads the level text's LocalizationText.
            var gmObject = new GameObject("GM");
            gmObject.SetActive(false);
            GM gm = gmObject.AddComponent<GM>();

            Transform world = root.transform;
            // The hopper: walls, and under each gear a funnel to a slot that only the smallest pieces pass, just
            // below the teeth's lowest point, so that the teeth sweep whatever lies on it too big to pass.
            foreach (float side in new[] { -1f, 1f })
            {
                // Each wall is centred at y 14.5 with height 29, so it spans y 0 to 29 at x ±5.3.
                Solid(world, "Wall", 5.3f * side, 14.5f, 1, 29, 0);
                // Each funnel is a box turned 45 degrees. Its half-length projects about 1.5 on
                // each axis, so on the right the outer funnel runs down from (5.15, 0.65) to
                // (2.15, -2.35) and the inner one from (-0.35, -0.95) to (1.05, -2.35).
                Solid(world, "FunnelOuter", 3.654f * side, -0.854f, 4.24f, 1, 45 * side);
                Solid(world, "FunnelInner", 0.346f * side, -1.654f, 1.98f, 1, -45 * side);
                // On the right, SlotInner spans x 0.4 to 1.4 and SlotOuter spans 1.8 to 2.8. That
                // leaves a 0.4-wide gap centred on the gear's x of 1.6, through which, of the
                // prefab sizes 0.3, 0.6 and 1.2, only Square0 fits. The slot tops at y -2 lie just
                // under a tooth's lowest edge at 1.6 plus its 0.3 half-height, which is y -1.9.
                Solid(world, "SlotOuter", 2.3f * side, -3, 1, 2, 0);
                Solid(world, "SlotInner", 0.9f * side, -3, 1, 2, 0);
            }
            SpeedDown speedDown = Add(world, "SlowDownZone", 0, 2.4f).AddComponent<SpeedDown>();
            speedDown.spriteMask = speedDown.gameObject.AddComponent<SpriteMask>();
            // A trigger box, so squares fall through the zone instead of resting on it.
            Box(speedDown.gameObject, 6, 2).isTrigger = true;
            speedDown.slowDownValue = 0.1f;
            speedDown.downSpeed = 10;
            speedDown.upSpeed = 0.5f;
            speedDown.interval = 0.5f;
            RecycleSquare recycle = Add(world, "RecycleZone", 0, -9).AddComponent<RecycleSquare>();
            // Spans x -20 to 20 at y -9, well below the slots at y -3, so it catches whatever
            // falls through them.
            Box(recycle.gameObject, 40, 2).isTrigger = true;
            recycle.money = 1;
            // The spawn points sit above the funnels, 2 units either side of the centre.
            gm.lRange = Add(world, "SpawnLeft", -2, 8).transform;
            gm.rRange = Add(world, "SpawnRight", 2, 8).transform;

            Transform ui = Add(world, "Canvas").transform;
            GameObject removeAds = Add(ui, "RemoveAds");
            Button removeAdsButton = Add(removeAds.transform, "RemoveAdsButton").AddComponent<Button>();
            // Player refuses clicks on this button until some script makes it interactable.
            removeAdsButton.interactable = false;
            Purchaser purchaser = Add(world, "Store").AddComponent<Purchaser>();
            purchaser.removeText = Text(removeAdsButton.transform, "RemoveAdsPrice");
            purchaser.removeAdsButton = removeAdsButton;
            removeAdsButton.onClick.AddListener(purchaser.BuyRemoveAds);
            Button(ui, "Restore", purchaser.RestorePurchases);

            GameObject share = Add(world, "ShareSDK");
            share.AddComponent<ShareSDK>();
            ShareSDKManager shareManager = share.AddComponent<ShareSDKManager>();
            shareManager.shareSucceed.AddListener(gm.OpenShareBonusPanel);
            Button(ui, "Share", shareManager.OnClickShareButton);
            Add(world, "Umeng").AddComponent<UmengSetup>();

            Text level = Text(ui, "Level");
            level.gameObject.AddComponent<LocalizationText>().key = "level";
            // Listeners run in the order they are added, so LevelUp runs before the panel opens
            // and before the click is logged.
            Button levelUp = Button(ui, "LevelUp", gm.LevelUp, gm.OpenLevelUpPanel, gm.FBLog_Click_LevelUp);
            levelUp.interactable = false;
            GameObject skins = Panel(ui, "SkinPanel");
            Add(skins.transform, "SkinList").AddComponent<ToggleGroup>();
            Button(ui, "Skins", () => skins.SetActive(true));
            GameObject hint = Panel(ui, "BoosterHint");
            var boosters = new Button[2];
            var boosterImages = new GameObject[2];
            var boosterTimes = new Text[2];
            for (int x = 0; x != 2; x++)
            {
                // A copy per iteration. A lambda capturing x itself would share one variable and
                // see 2 after the loop, so both boosters would call Booster(4).
                int mul = x + 2;
                // The cast gives the conditional expression the UnityAction type that the params
                // array takes.
                boosters[x] = Button(ui, "Booster" + mul, () => gm.Booster(mul), mul == 2 ? (UnityAction)gm.FBLog_Click_Boost_2 : gm.FBLog_Click_Boost_3);
                boosterImages[x] = Add(boosters[x].transform, "Booster" + mul + "Image");
                boosterTimes[x] = Text(boosters[x].transform, "Booster" + mul + "Time");
                boosterTimes[x].gameObject.SetActive(false);
            }
            GameObject bonusPanel = Panel(ui, "BonusPanel");
            Button bonus = Button(ui, "Bonus", gm.OpenBonusPanel, gm.FBLog_Click_Bonus, () => bonusPanel.SetActive(true));
            // Hidden, so Player refuses to click Bonus until some script activates it.
            bonus.gameObject.SetActive(false);
            Button(ui, "Tap", () => gm.AddSpeedUPTime(0.5f), gm.FBLog_Click_DoubleSpeed);

            // Every name must match a GM field exactly, or Set throws. m_refGearlevelParent gets
            // SkinList, the only child added under SkinPanel.
            Set(gm,
                "m_refMoneyText", Text(ui, "Money"), "m_refMoneyShortText", Text(ui, "MoneyShort"),
                "m_refGears", new[] { Gear(world, "GearLeft", -1.6f), Gear(world, "GearRight", 1.6f) },
                "m_refLevelSilder", Add(ui, "LevelSlider").AddComponent<Slider>(), "m_levelText", level,
                "m_refLevelUpButton", levelUp, "m_refGearSkinPlane", skins, "m_refGearlevelParent", skins.transform.GetChild(0),
                "m_refBoosterButton", boosters, "m_refBoosterImage", boosterImages, "m_refBoosterRemainingTimeText", boosterTimes,
                "m_refBoosterHintText", Text(hint.transform, "BoosterHintText"), "m_refBonus", bonus.gameObject,
                "m_refRemoveAdsButton", removeAdsButton, "m_removeAdsGO", removeAds, "m_speedDown", speedDown,
                "speedUPMask", Add(ui, "TapMask").AddComponent<SpriteMask>());
            // For example, this makes a button named SpeedUp with the texts SpeedCost and
            // SpeedValue, stored in m_refGearSpeedMoneyText, m_refGearSpeedText and
            // m_refSpeedUpButton.
            Upgrade(gm, ui, "Speed", gm.GearSpeedUp, gm.FBLog_Click_Speed, "GearSpeed", "SpeedUp");
            Upgrade(gm, ui, "Gravity", gm.GravityUp, gm.FBLog_Click_Gravity, "Gravity", "GravityUp");
            Upgrade(gm, ui, "Power", gm.PowerUp, gm.FBLog_Click_Power, "Power", "PowerUp");
            Upgrade(gm, ui, "Tooth", gm.ToothUp, gm.FBLog_Click_Tooths, "Tooth", "ToothUp");
            Upgrade(gm, ui, "ToothSize", gm.ToothSizeUp, gm.FBLog_Click_ToothSize, "ToothSize", "ToothSizeUp");
            Upgrade(gm, ui, "Marketing", gm.MarketingUp, gm.FBLog_Click_Marketing, "Marketing", "MarketingUp");
            // The panel is named LevelUpPanel, and its money text goes straight into GM's field
            // through out.
            gm.m_reflevelUpPanel = CollectPanel(gm, ui, "LevelUp", gm.GetLevelUpMoney, out gm.m_refLevelUpMoneyBonusText);
            gm.m_refRarePanel = CollectPanel(gm, ui, "Rare", gm.GetRareMoney, out gm.m_refRareMoneyText);
            gm.m_refSharePanel = CollectPanel(gm, ui, "Share", gm.GetShareMoney, out gm.m_refShareMoneyText);
            // These two fields are set through Set, so the text comes out into a local first.
            Text away;
            Set(gm, "m_refEarendPlane", CollectPanel(gm, ui, "Away", gm.GetAwayMoney, out away), "m_refEarendText", away);
            // The bonus panel was made earlier because the Bonus button's listener opens it, so
            // only its text and collect buttons are added here.
            Text bonusMoney = Text(bonusPanel.transform, "BonusMoney");
            Set(gm, "m_refBonusMoneyText", bonusMoney);
            Collect(gm, bonusPanel, "Bonus", gm.GetBonusMoney);

            // Three skins. The sprite names come out as Gear0, Gear1 and Gear2.
            var skinColors = new[] { new Color(0.6f, 0.6f, 0.6f), new Color(1, 0.3f, 0.3f), new Color(0.3f, 0.5f, 1) };
            gm.gearCongif = new GM.GearConfig[skinColors.Length];
            for (int x = 0; x != skinColors.Length; x++)
            {
                gm.gearCongif[x] = new GM.GearConfig { sprite = new Sprite { name = "Gear" + x }, toothColor = skinColors[x] };
            }
            gm.spawnTime = 3;
            gm.squareMaxCount = 36;
            gm.interval = 10;
            gm.speedUPMaxTime = 3;
            gm.bonusMinTime = 30;
            gm.bonusMaxTime = 60;
            gm.bonusTime = 60;
            gm.rareMinTime = 40;
            gm.rareMaxTime = 80;
            gm.rareTime = 120;
            gm.shareBonusTime = 300;
            gm.levelUpBonusTime = 60;
            // Linear from (0, 0) to (1, 1).
            gm.forceCurve4Square = AnimationCurve.Linear(0, 0, 1, 1);
            gm.minForce = 1;
            gm.maxForce = 2;
            gm.maxAwayTime = 7200;
            gm.minAwayTime = 5;
            gm.moneyRateOnAway = 10;

            // The root is activated before GM, as the comment above GM's creation requires.
            root.SetActive(true);
            gmObject.SetActive(true);
            return gm;
        }

        /// <summary>Hands the prefabs that the scripts load to Resources.</summary>
        private static void BuildPrefabs()
        {
            Square("Square0", 0, 0.3f, 60);
            Square("Square1", 1, 0.6f, 100);
            Square("Square2", 2, 1.2f, 150);
            // RareSquare repeats Square2's level, size and force, and differs only by isRare,
            // which Player.Screen reports.
            Square("RareSquare", 2, 1.2f, 150).isRare = true;
            GameObject tooth = Resources.AddPrefab("Tooth");
            // The Tooths tag is set before the prefab is used, so every allocated tooth carries
            // it.
            tooth.tag = "Tooths";
            tooth.AddComponent<SpriteRenderer>();
            Box(tooth, 0.4f, 0.6f);
            tooth.AddComponent<Tooth>();
            Spark("Spark1", 1);
            Spark("Spark2", 2);
            Spark("RareSpark", 3);
            Resources.AddPrefab("Boom").AddComponent<ParticleSystem>();
            GameObject toggle = Resources.AddPrefab("GearToggle");
            toggle.AddComponent<Toggle>();
            Add(toggle.transform, "Background").AddComponent<Image>();
            // The GearToggle prefab has Background, Lock and Gear children.
            Text(toggle.transform, "Lock");
            Add(toggle.transform, "Gear").AddComponent<Image>();
            SimpleLocalization localization = Resources.AddPrefab("SimpleLocalization").AddComponent<SimpleLocalization>();
            foreach (SystemLanguage language in new[] { SystemLanguage.English, SystemLanguage.ChineseSimplified })
            {
                // Enum names give font names such as EnglishFont and ChineseSimplifiedFont.
                localization.fontList.Add(new SimpleLocalization.FontInfo { font = new Font { name = language + "Font" }, Language = language });
            }
        }

        private static Square Square(string name, int level, float size, float force)
        {
            GameObject prefab = Resources.AddPrefab(name);
            // Squares take RecycleSquare's own tag constant, so the two cannot drift apart.
            prefab.tag = RecycleSquare.k_tagSquare;
            prefab.AddComponent<SpriteRenderer>();
            prefab.AddComponent<Rigidbody2D>();
            Box(prefab, size, size);
            Square square = prefab.AddComponent<Square>();
            square.level = level;
            // A quarter of the size: for example 1.2 gives 0.3.
            square.hspace = square.vspace = size / 4;
            square.force = force;
            // The field is private, so it is set by reflection.
            Set(square, "m_invulnerableTime", 0.5f);
            return square;
        }

        private static void Spark(string name, int level)
        {
            GameObject prefab = Resources.AddPrefab(name);
            prefab.AddComponent<ParticleSystem>();
            Spark spark = prefab.AddComponent<Spark>();
            spark.lifetime = 0.5f;
            spark.level = level;
        }

        private static Gear Gear(Transform parent, string name, float x)
        {
            GameObject go = Add(parent, name, x, 0);
            go.AddComponent<SpriteRenderer>();
            Gear gear = go.AddComponent<Gear>();
            // The same 1.6 that places the gears at x ±1.6 and sets the slot heights above.
            gear.toothDistance = 1.6f;
            return gear;
        }

        /// <summary>An upgrade button with its cost and value texts, wired to its Up method and its log.</summary>
        private static void Upgrade(GM gm, Transform ui, string name, UnityAction up, UnityAction log, string field, string buttonField)
        {
            Button button = Button(ui, name + "Up", up, log);
            Set(gm, "m_ref" + field + "MoneyText", Text(button.transform, name + "Cost"), "m_ref" + field + "Text", Text(button.transform, name + "Value"),
                "m_ref" + buttonField + "Button", button);
        }

        /// <summary>A closed panel with its money text and the x1 and x2 collect buttons.</summary>
        private static GameObject CollectPanel(GM gm, Transform ui, string name, UnityAction<int> get, out Text money)
        {
            GameObject panel = Panel(ui, name + "Panel");
            money = Text(panel.transform, name + "Money");
            Collect(gm, panel, name, get);
            return panel;
        }

        private static void Collect(GM gm, GameObject panel, string name, UnityAction<int> get)
        {
            // Each collect button calls get with 1 or 2, logs with the panel's name, then closes
            // its panel, in that order.
            Button(panel.transform, name + "Collect", () => get(1), () => gm.FBLog_Click_Collect(name), () => panel.SetActive(false));
            Button(panel.transform, name + "Collect2", () => get(2), () => gm.FBLog_Click_Collect2(name), () => panel.SetActive(false));
        }

        private static GameObject Panel(Transform parent, string name)
        {
            GameObject panel = Add(parent, name);
            // Panels start closed and are recorded for Player.Screen.
            panel.SetActive(false);
            Panels.Add(panel);
            return panel;
        }

        private static Button Button(Transform parent, string name, params UnityAction[] calls)
        {
            Button button = Add(parent, name).AddComponent<Button>();
            foreach (UnityAction call in calls)
            {
                // Kept in array order, which becomes the click order.
                button.onClick.AddListener(call);
            }
            return button;
        }

        private static Text Text(Transform parent, string name)
        {
            return Add(parent, name).AddComponent<Text>();
        }

        private static BoxCollider2D Box(GameObject go, float width, float height)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        /// <summary>A fixed box of the hopper, turned by angle degrees.</summary>
        private static void Solid(Transform parent, string name, float x, float y, float width, float height, float angle)
        {
            GameObject go = Add(parent, name, x, y);
            // A turn about z only. Box turns the collider with its object about the box centre.
            go.transform.localRotation = Quaternion.Euler(0, 0, angle);
            Box(go, width, height);
        }

        /// <summary>A new game object under parent, placed before it gets any component.</summary>
        private static GameObject Add(Transform parent, string name, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            // With worldPositionStays false, the new object keeps local values relative to parent,
            // and localPosition is then set directly.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>Sets serialized fields, private ones too, from name and value pairs.</summary>
        private static void Set(object target, params object[] pairs)
        {
            // Pairs are read two at a time. An odd count makes pairs[x + 1] throw, and a name with
            // no field gives null from GetField, so SetValue throws.
            for (int x = 0; x < pairs.Length; x += 2)
            {
                target.GetType().GetField((string)pairs[x], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, pairs[x + 1]);
            }
        }
    }
}
