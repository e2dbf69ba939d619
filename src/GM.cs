/*
 * Runs the economy of an idle gear game as one scene-wide MonoBehaviour. On Start it loads one
 * tab-separated upgrade table per ItemType, builds the gear-skin toggles, restores levels, money
 * and earnings from PlayerPrefs, fills object pools and starts the bonus, rare and level-up
 * coroutines. During play, GetMoney credits recycled squares, Update keeps three rolling earnings
 * buckets, and GetEarnedWhileYouWereAway turns those buckets into an income rate that prices the
 * away, bonus, rare, share and level-up rewards. The Update*Level methods and the purchase buttons
 * all read the config list, so LoadConfig must run before any of them. UpdateMoney is the single
 * place where money, its labels and the button states are refreshed together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Firebase.Analytics;

public class GM : MonoBehaviour
{

    /// <summary>
    /// Used as the fallback when no "Money" key is saved, so a first run starts with this amount.
    /// </summary>
    [SerializeField]
    private ulong m_money = 100;
    /// <summary>
    /// Income multiplier; 1 means no booster. Values 2 and 3 index the booster UI arrays at booster
    /// - 2, so 2 uses slot 0.
    /// </summary>
    public int booster = 1;
    /// <summary>
    /// One Config array per ItemType, stored in enum order and indexed by upgrade level. A row
    /// whose money is 0 makes the price label read "MAX", which the Check*Up methods treat as fully
    /// upgraded.
    /// </summary>
    public List<Config[]> config;
    /// <summary>
    /// The order matters: LoadConfig reads Config/&lt;name&gt; in this order, and the getters cast
    /// ItemType to an index into config.
    /// </summary>
    public enum ItemType { Speed, Power, Marketing, Size, Tooths, Gravity }
    /// <summary>
    /// One entry per gear skin; its length also sets how many skin toggles Start builds and how
    /// many LevelUp can unlock.
    /// </summary>
    public GearConfig[] gearCongif;

    public float power;
    public float spawnTime;
    /// <summary>
    /// Holds the config speed value times 360 / 60, so a table value of 10 becomes 60.
    /// </summary>
    public float gearSpeed;
    /// <summary>
    /// Multiplier applied to every amount credited in GetMoney.
    /// </summary>
    public int marketing;

    /// <summary>
    /// Length in seconds of one earnings bucket.
    /// </summary>
    public float interval;
    /// <summary>
    /// Money earned in the current bucket; Update moves it into earned and resets it.
    /// </summary>
    private ulong m_earnedcount = 0;
    /// <summary>
    /// Ring buffer of the last three bucket totals, saved as Earned0 to Earned2.
    /// </summary>
    public ulong[] earned;
    /// <summary>
    /// Slot that Update overwrites next; it wraps back to 0 after the last slot.
    /// </summary>
    private int m_earnedUpdateIndex = 0;
    private float m_earnedStartTime;

    private float m_boosterTimeCount;
    public int squareMaxCount;
    [SerializeField]
    private int m_squareCount;

    private float m_gravity;
    /// <summary>
    /// Counts GetMoney calls so that only every fourth one checks whether to respawn.
    /// </summary>
    private int m_recycleForSpawnCount = 0;
    [SerializeField]
    private int m_gearSpeedLevel, m_gravityLevel, m_powerLevel, m_toothLevel,m_toothSizeLevel, m_marketingLevel;
    /// <summary>
    /// Squares spawn at a random x between these two transforms and at the y of lRange.
    /// </summary>
    public Transform lRange, rRange;
    private int m_level;
    /// <summary>
    /// Zero-based level; the level text and the tooth gate labels show it plus one.
    /// </summary>
    public int Currentlevel
    {
        get
        {
            return m_level;
        }
    }
    private int m_gearIndex;
    /// <summary>
    /// Seconds of play needed before the level-up button is enabled; levelUpWaitTimeCount grows in
    /// Update and the coroutine compares the two.
    /// </summary>
    public float levelUpWaitTime;
    public float levelUpWaitTimeCount;

    [Header("Ref")]
    [SerializeField]
    private Text m_refMoneyText, m_refMoneyShortText;
    [SerializeField]
    private Gear[] m_refGears;

    [SerializeField]
    private Text m_refGearSpeedMoneyText, m_refGravityMoneyText, m_refPowerMoneyText, m_refToothMoneyText, m_refToothSizeMoneyText, m_refMarketingMoneyText;
    [SerializeField]
    private Text[] m_refBoosterRemainingTimeText;
    [SerializeField]
    private GameObject[] m_refBoosterImage;
    [SerializeField]
    private Text m_refGearSpeedText, m_refGravityText, m_refPowerText, m_refToothText, m_refToothSizeText, m_refMarketingText;

    [SerializeField]
    private Slider m_refLevelSilder;
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Transform m_refGearlevelParent;
    [SerializeField]
    private GameObject m_refGearSkinPlane;
    [SerializeField]
    private Button m_refLevelUpButton;
    [SerializeField]
    private GameObject m_refEarendPlane;
    [SerializeField]
    private Text m_refEarendText;
    [SerializeField]
    private Button m_refSpeedUpButton, m_refGravityUpButton, m_refPowerUpButton, m_refToothUpButton,m_refToothSizeUpButton,m_refMarketingUpButton;
    [SerializeField]
    private Button[] m_refBoosterButton;
    [SerializeField]
    private Text m_refBoosterHintText;
    [SerializeField]
    private GameObject m_refBonus;
    [SerializeField]
    private Text m_refBonusMoneyText;
    [SerializeField]
    private SpeedDown m_speedDown;
    /// <summary>
    /// One image per gearCongif entry, built in Start; SetGear copies the chosen sprite onto the
    /// gears.
    /// </summary>
    private Image[] m_refGearImages;
    /// <summary>
    /// Time of the last timed spawn in Update.
    /// </summary>
    private float m_beginTime;



    public GameObjectPool squarePool;
    public GameObjectPool squarePool1;
    public GameObjectPool squarePool2;
    public GameObjectPool squareRarePool;

    public GameObjectPool sparkPool1;
    public GameObjectPool sparkPool2;
    public GameObjectPool sparkPoolRare;

    public GameObjectPool boomPool;

    /// <summary>
    /// Upper bound of the speed-up timer; AddSpeedUPTime clamps to it and Update holds the timer at
    /// it while a booster runs.
    /// </summary>
    public float speedUPMaxTime;
    private float m_speedUPTimeCount;
    /// <summary>
    /// Its alphaCutoff shows the remaining speed-up fraction.
    /// </summary>
    public SpriteMask speedUPMask;

    [Header(" Bonus")]
    public float bonusMinTime;
    public float bonusMaxTime;
    /// <summary>
    /// Seconds of estimated income that a bonus is worth.
    /// </summary>
    public long bonusTime;
    private ulong bonusMoney;

    [Header(" Rare")]
    public float rareMinTime;
    public float rareMaxTime;
    private ulong rareMoney;
    public Text m_refRareMoneyText;
    public GameObject m_refRarePanel;
    /// <summary>
    /// Seconds of estimated income that a rare square reward is worth.
    /// </summary>
    public long rareTime;

    [Header(" Share")]
    public long shareBonusTime;
    [HideInInspector]
    public ulong shareMoney;
    [SerializeField]
    public Text m_refShareMoneyText;
    [SerializeField]
    public GameObject m_refSharePanel;

    [Header(" 方块击飞力度")]
    public AnimationCurve forceCurve4Square;
    public float maxForce;
    public float minForce;
    [SerializeField]
    float m_curvePoint;
    [SerializeField]
    float m_currentForce;

    [Header(" LevelUp")]
    public Text m_refLevelUpMoneyBonusText;
    private ulong levelUpBonusMoney;
    public long levelUpBonusTime;
    public GameObject m_reflevelUpPanel;

    [Header(" Away")]
    public long maxAwayTime;
    public long minAwayTime;
    /// <summary>
    /// Away income is divided by this, so it must be non-zero.
    /// </summary>
    public ulong moneyRateOnAway;
    private ulong m_awayMoney;
    [Header(" Remove Ads")]
    [SerializeField]
    private Button m_refRemoveAdsButton;
    [SerializeField]
    private GameObject m_removeAdsGO;
    /// <summary>
    /// Wall-clock seconds taken from DateTime.Now when focus was lost.
    /// </summary>
    private long m_pauseStartTime;
    private bool m_pause;

    public static GM Instance
    {
        get
        {
            return MonoSingletonProperty<GM>.Instance;
        }
    }

    /// <summary>
    /// The order of the steps matters. LoadConfig runs first because every later level call reads
    /// config. The toggles are built before the LevelUp replay, because LevelUp unlocks toggle
    /// children by index. The level is restored before the tooth level so that the tooth label gate
    /// sees the real level.
    /// </summary>
    void Start()
    {
        LoadConfig();
        Debug.Log(SimpleLocalization.Instance);
        m_earnedStartTime = Time.time;
        // Instantiates one "GearToggle" prefab per skin; child 2 of each prefab holds the skin
        // image, and its parent is the toggle root that gets reparented with worldPositionStays
        // false.
        m_refGearImages = new Image[gearCongif.Length];
        GameObject go = (Resources.Load("GearToggle") as GameObject);
        ToggleGroup g = m_refGearlevelParent.GetComponent<ToggleGroup>();
        for (int x = 0; x != m_refGearImages.Length; x++)
        {
            m_refGearImages[x] = Instantiate(go).transform.GetChild(2).GetComponent<Image>();
            m_refGearImages[x].sprite = gearCongif[x].sprite;
            m_refGearImages[x].transform.parent.SetParent(m_refGearlevelParent, false);

            // A C# for loop shares its variable across closures, so each listener needs its own
            // copy of the index.
            int index = x;
            Toggle t = m_refGearImages[x].transform.parent.GetComponent<Toggle>();
            t.group = g;
            // Every toggle after the first stays locked until LevelUp reaches its index. Its label
            // becomes the localized "reach_level" text followed by the one-based index, e.g. index
            // 2 gives "... 3!".
            if (x != 0)
            {
                t.interactable = false;

                LocalizationText lt = t.GetComponentInChildren<Text>().gameObject.AddComponent<LocalizationText>();

                lt.key = "reach_level";
                lt.func = (str) => (str + " " + (index + 1) + "!");
            }
            else
            {
                // isOn is set before the listener is added at 202, so the default skin is selected
                // without calling SetGear or logging a click.
                t.isOn = true;
                Destroy(t.transform.GetChild(1).gameObject);
            }
            t.onValueChanged.AddListener(b =>
            {

                // The group also reports false for the toggle being turned off; only the toggle
                // turning on applies the skin.
                if (b)
                {
                    SetGear(index);
                    FBLog_Click_Skin(index);
                    m_refGearSkinPlane.SetActive(false);
                }
            });

        }
        // The label shows Currentlevel + 1, so level 0 displays as 1.
        m_levelText.GetComponent<LocalizationText>().func = (str) => str + " " + (Instance.Currentlevel + 1);

        // LevelUp is replayed once per saved level so that it unlocks the same toggles as before.
        // At level 0 no LevelUp runs, so only the text is refreshed.
        int level = PlayerPrefs.GetInt("Level");
        if (level != 0)
        {
            for (int x = 0; x != level; x++)
            {
                LevelUp();
            }
        }
        else
        {
            m_levelText.GetComponent<LocalizationText>().UpdateText();
        }
        // A missing key gives 0, the first skin; this needs m_refGearImages built above.
        SetGear(PlayerPrefs.GetInt("GearIndex"));


        m_beginTime = Time.time;

        // Pool sizes are preallocation counts; the Tooth pool handle is not stored in a field of
        // this class.
        squarePool = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Square0") as GameObject
            , 20);
        squarePool1 = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Square1") as GameObject
    , 10);
        squarePool2 = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Square2") as GameObject
    , 10);
        squareRarePool = GameObjectPoolManagerHelper.CreatePool(Resources.Load("RareSquare") as GameObject
    , 2);

        GameObjectPoolManagerHelper.CreatePool(Resources.Load("Tooth") as GameObject
    , 20);

        sparkPool2 = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Spark2") as GameObject
    , 5);
        sparkPool1 = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Spark1") as GameObject
    , 5);
        sparkPoolRare = GameObjectPoolManagerHelper.CreatePool(Resources.Load("RareSpark") as GameObject
    , 1);
        boomPool = GameObjectPoolManagerHelper.CreatePool(Resources.Load("Boom") as GameObject
    , 1);
        // Missing keys return 0, which restores each upgrade at its first table row and refreshes
        // its labels.
        UpdateGravityLevel(PlayerPrefs.GetInt("GravityLevel"));
        UpdateGearSpeedLevel(PlayerPrefs.GetInt("SpeedLevel"));
        UpdatePowerLevel(PlayerPrefs.GetInt("PowerLevel"));
        UpdateToothLevel(PlayerPrefs.GetInt("ToothLevel"));
        UpdateToothSizeLevel(PlayerPrefs.GetInt("ToothSizeLevel"));
        UpdateMarketingLevel(PlayerPrefs.GetInt("MarketingLevel"));


        earned = new ulong[3];
        // Any missing or malformed value makes ulong.Parse throw, and then all three buckets are
        // reset to zero rather than only the bad one.
        try
        {
            for (int x = 0; x != earned.Length; x++)
            {
                earned[x] = ulong.Parse(PlayerPrefs.GetString("Earned" + x));
            }
        }
        catch (Exception)
        {

            for (int x = 0; x != earned.Length; x++)
            {
                earned[x] = 0;
            }
        }





        try
        {
            // The stored string is parsed because ulong does not fit PlayerPrefs ints; a parse
            // failure leaves the player with 0.
            string money = PlayerPrefs.GetString("Money", m_money.ToString());
            m_money = ulong.Parse(money);

        }
        catch (Exception)
        {
            m_money = 0;
        }

        // A saved purchase removes the ad object, and NoAds then returns true.
        if(PlayerPrefs.GetInt("remove_ad")==1)
        {
            Destroy(m_removeAdsGO);
            m_removeAdsGO = null;
        }

        // Runs after every level is restored, so CheckUpButton compares the money against the
        // final prices.
        UpdateMoney(m_money);
        // Overwrites the wait time left by the replayed LevelUp calls with the one for the
        // restored level, e.g. level 2 gives 67.5 seconds.
        levelUpWaitTime = GetLevelUpWaitTime(level);

        
        
        // Three spawns put 27 on the square counter.
        SpawnSquare2();
        SpawnSquare2();
        SpawnSquare2();

        // Each of these coroutines restarts itself, so the bonus and rare cycles run for the life
        // of the behaviour.
        StartCoroutine(BonusCoroutine(UnityEngine.Random.Range(bonusMinTime, bonusMaxTime)));
        StartCoroutine(RareCoroutine(UnityEngine.Random.Range(rareMinTime, rareMaxTime)));
        StartCoroutine(CheckLevelUpAndUpdate(new WaitForSeconds(1)));
        FirebaseAnalytics.LogEvent("Open_Game");
        FirebaseAnalytics.LogEvent("Open_Game");
        
    }
    
    public void OnCrushSucceed(Collider2D c)
    {
        // Drops the crushed collider from the slowdown list so it no longer counts.
        m_speedDown.squareList.Remove(c);
    }

    public bool NoAds()
    {
        // Unity's overloaded null check makes this true once RemoveAds or the saved flag has
        // destroyed and cleared the object.
        return m_removeAdsGO == null;
    }


    // Update is called once per frame
    void Update()
    {
        // Runs first so that a booster expiring this frame already counts as booster 1 below.
        UpdateBooster();


        // The speed-up timer drains only when no booster is active; during a booster it is held
        // full.
        if (booster == 1)
        {
            m_speedUPTimeCount -= Time.deltaTime;
        }
        else
        {
            m_speedUPTimeCount = speedUPMaxTime;
        }
        if (m_speedUPTimeCount < 0)
        {
            m_speedUPTimeCount = 0;
        }
        // The cutoff is 1 minus the remaining fraction, e.g. max 10 and 4 left gives 0.6; the
        // clamp above keeps it at 1 or less.
        speedUPMask.alphaCutoff = 1 - m_speedUPTimeCount / speedUPMaxTime;

        // Timed spawns add to the recycle-driven spawns in GetMoney, and both respect the cap.
        if (m_squareCount < squareMaxCount)
            if (Time.time - m_beginTime > spawnTime)
            {
                m_beginTime = Time.time;

                SpawnSquare2();
            }

        // Closes an earnings bucket every interval seconds; with three slots, earned always covers
        // the last three intervals.
        if (Time.time - m_earnedStartTime > interval)
        {
            m_earnedStartTime = Time.time;
            earned[m_earnedUpdateIndex] = m_earnedcount;
            m_earnedcount = 0;
            ++m_earnedUpdateIndex;
            if (m_earnedUpdateIndex == earned.Length)
            {
                m_earnedUpdateIndex = 0;
            }
        }
        // Grows every frame, even while the button is already enabled; LevelUp resets it.
        levelUpWaitTimeCount += Time.deltaTime;
    }
   

    /// <summary>
    /// Polls once per wait (one second from Start) instead of every frame. The slider is only
    /// updated while the button is disabled, and a ratio above 0.99 enables the button. The loop
    /// ends once the object is inactive.
    /// </summary>
    System.Collections.IEnumerator CheckLevelUpAndUpdate(WaitForSeconds wait)
    {
        while (gameObject.activeSelf)
        {
            yield return wait;
            if (!m_refLevelUpButton.interactable)
            {
                m_refLevelSilder.value = levelUpWaitTimeCount / levelUpWaitTime;
                if (m_refLevelSilder.value > 0.99f)
                {
                    m_refLevelUpButton.interactable = true;
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveData();
    }

    /// <summary>
    /// Losing focus saves and records the time in seconds; regaining focus after more than
    /// minAwayTime offers an away reward for at most maxAwayTime seconds.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            SaveData();

            m_pause = true;
            m_pauseStartTime = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
        }
        else
        {
            if (m_pause)
            {
                long now = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond;
                long awayTime = now - m_pauseStartTime;
                if (awayTime > minAwayTime)
                {
                    if (awayTime > maxAwayTime)
                    {
                        awayTime = maxAwayTime;
                    }
                    // Integer division happens before the level multiply, e.g. an estimate of
                    // 6000, a rate of 10 and level 2 give 600 * 3 = 1800. The booster is applied
                    // later, in GetAwayMoney.
                    m_awayMoney = GetEarnedWhileYouWereAway(awayTime) / moneyRateOnAway * (ulong)(m_level + 1);
                    m_refEarendText.text = "$ " + GetMoneyStringShort(m_awayMoney);
                    m_refEarendPlane.SetActive(true);
                }
                m_pause = false;
            }
        }
    }

    /// <summary>
    /// 载入配置表
    /// </summary>
    public void LoadConfig()
    {
        // Each resource Config/<ItemType> is split into lines, and every line, including the last,
        // must hold a float value and a ulong price separated by a tab. An empty line, such as one
        // left by a trailing newline, makes Parse throw and stops the load.
        this.config = new List<Config[]>();
        Array enums = Enum.GetValues(typeof(ItemType));
        for (int x = 0; x != enums.Length; ++x)
        {
            TextAsset textAsset = Resources.Load(string.Format("Config/{0}", enums.GetValue(x))) as TextAsset;
            string content = textAsset.text;
            string[] lines = content.Split('\n');
            config.Add(new Config[lines.Length]);
            for (int y = 0; y != config[x].Length; y++)
            {
                string[] valueAndMoney = lines[y].Split('\t');
                // Config is a struct, but indexing an array element gives a variable, so these
                // assignments write into the stored entry.
                config[x][y].value = float.Parse(valueAndMoney[0]);
                config[x][y].money = ulong.Parse(valueAndMoney[1]);
            }
        }
        Debug.Log("载入配置文件完毕");
    }

    public void SpawnSquare2()
    {
        GameObject spawn = squarePool2.Allocate();
        spawn.transform.position = new Vector3(UnityEngine.Random.Range(lRange.transform.position.x, rRange.transform.position.x), lRange.transform.position.y, 0);
        // One spawn adds 9 to the counter, matching the nine GetMoney calls it presumably
        // produces.
        m_squareCount += 9;
    }

    public void SpawnRareSquare()
    {
        // Rare squares do not change the square counter.
        GameObject spawn = squareRarePool.Allocate();
        spawn.transform.position = new Vector3(UnityEngine.Random.Range(lRange.transform.position.x, rRange.transform.position.x), lRange.transform.position.y, 0);
    }

    public void GetMoney(int value)
    {
        // The base value is scaled by marketing and booster, e.g. 2 * 3 * 2 = 12, before it is
        // added to money and the current earnings bucket.
        value *= marketing * booster;
        UpdateMoney(m_money + (ulong)value);
        m_squareCount--;
        m_earnedcount += (ulong)value;
        m_recycleForSpawnCount++;
        // Every fourth recycle refills only when the field is under half the cap, e.g. fewer than
        // 20 squares for a cap of 40.
        if (m_recycleForSpawnCount == 4)
        {
            m_recycleForSpawnCount = 0;
            if (m_squareCount < squareMaxCount / 2)
            {
                SpawnSquare2();
            }
        }

    }

    /// <summary>
    /// Called from UpdateMoney and after each purchase, so every button follows the current money
    /// and levels.
    /// </summary>
    public void CheckUpButton()
    {
        CheckGearSpeedUp();
        CheckGravityUp();
        CheckPowerUp();
        CheckToothUp();
        CheckToothSizeUp();
        CheckMarketingUp();
    }

    public void CheckGearSpeedUp()
    {
        // A "MAX" label marks the top of the table. Interactable is only written when it changes,
        // and the other Check* methods follow the same pattern.
        if (!m_refGearSpeedMoneyText.text.Equals("MAX") && GetSpeedMoney(m_gearSpeedLevel) <= m_money)
        {
            if (!m_refSpeedUpButton.interactable) { m_refSpeedUpButton.interactable = true; }
        }
        else
        {
            if (m_refSpeedUpButton.interactable) { m_refSpeedUpButton.interactable = false; }
        }
    }

    public void CheckGravityUp()
    {
        if (!m_refGravityMoneyText.text.Equals("MAX") && GetGravityMoney(m_gravityLevel) <= m_money)
        {
            if (!m_refGravityUpButton.interactable) { m_refGravityUpButton.interactable = true; }
        }
        else
        {
            if (m_refGravityUpButton.interactable) { m_refGravityUpButton.interactable = false; }
        }
    }

    public void CheckPowerUp()
    {
        if (!m_refPowerMoneyText.text.Equals("MAX") && GetPowerMoney(m_powerLevel) <= m_money)
        {
            if (!m_refPowerUpButton.interactable) { m_refPowerUpButton.interactable = true; }
        }
        else
        {
            if (m_refPowerUpButton.interactable) { m_refPowerUpButton.interactable = false; }
        }
    }
    public void CheckToothUp()
    {
        // Tooth upgrades also need m_level >= toothLevel * 5 - 1, e.g. tooth level 2 needs m_level
        // 9, which displays as level 10, matching the "10 Level" label from UpdateToothLevel.
        if (!m_refToothMoneyText.text.Equals("MAX") && GetToothsMoney(m_toothLevel) <= m_money && m_level >= (m_toothLevel * 5-1))
        {
            if (!m_refToothUpButton.interactable) { m_refToothUpButton.interactable = true; }
        }
        else
        {
            if (m_refToothUpButton.interactable) { m_refToothUpButton.interactable = false; }
        }
    }
    public void CheckToothSizeUp()
    {
        if (!m_refToothSizeMoneyText.text.Equals("MAX") && GetSizeMoney(m_toothSizeLevel) <= m_money )
        {
            if (!m_refToothSizeUpButton.interactable) { m_refToothSizeUpButton.interactable = true; }
        }
        else
        {
            if (m_refToothSizeUpButton.interactable) { m_refToothSizeUpButton.interactable = false; }
        }
    }
    public void CheckMarketingUp()
    {
        if (!m_refMarketingMoneyText.text.Equals("MAX") && GetMarketingMoney(m_marketingLevel) <= m_money )
        {
            if (!m_refMarketingUpButton.interactable) { m_refMarketingUpButton.interactable = true; }
        }
        else
        {
            if (m_refMarketingUpButton.interactable) { m_refMarketingUpButton.interactable = false; }
        }
    }
    [ContextMenu("OpenLevelUpPanel")]
    public void OpenLevelUpPanel()
    {
        // Each Open*Panel method fixes its reward when it is opened: (level + 1) * estimated
        // income for its seconds * booster. The matching Get*Money call later adds that stored
        // amount times the chosen multiplier.
        levelUpBonusMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(levelUpBonusTime) * (ulong)booster;
        m_refLevelUpMoneyBonusText.text = "$ " + GetMoneyStringShort(levelUpBonusMoney);
        m_reflevelUpPanel.SetActive(true);

    }
    [ContextMenu("OpenBonusPanel")]
    public void OpenBonusPanel()
    {
        // Stores bonusMoney for GetBonusMoney and hides m_refBonus, the object that BonusCoroutine
        // shows.
        bonusMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(bonusTime) * (ulong)booster;
        m_refBonusMoneyText.text = "$ " + GetMoneyStringShort(bonusMoney);
        m_refBonus.SetActive(false);
    }
    [ContextMenu("OpenRarePanel")]
    public void OpenRarePanel()
    {
        rareMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(rareTime) * (ulong)booster;
        m_refRareMoneyText.text = "$ " + GetMoneyStringShort(rareMoney);
        m_refRarePanel.SetActive(true);
    }

    [ContextMenu("OpenShareBonusPanel")]
    public void OpenShareBonusPanel()
    {
        shareMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(shareBonusTime) * (ulong)booster;
        Debug.Log("Share Money  "+ shareMoney);
        m_refShareMoneyText.text = "$" + GetMoneyStringShort(shareMoney);
        m_refSharePanel.SetActive(true);
    }

    public void GetRareMoney(int mul)
    {
        UpdateMoney(m_money + rareMoney * (ulong)mul);
    }
    public void GetLevelUpMoney(int mul)
    {
        UpdateMoney(m_money + levelUpBonusMoney * (ulong)mul);
    }
    public void GetAwayMoney(int mul)
    {
        // Unlike the others, the away reward applies the booster when it is collected, using the
        // booster active at that moment.
        UpdateMoney(m_money + m_awayMoney * (ulong)booster * (ulong)mul);
    }
    public void GetBonusMoney(int mul)
    {
        UpdateMoney(m_money + bonusMoney * (ulong)mul);
    }
    public void GetShareMoney(int mul)
    {
        UpdateMoney(m_money + shareMoney * (ulong)mul);
    }
    /// <summary>
    /// First restores the UI of any running booster, then starts the new one. A mul of 2 lasts 60
    /// seconds and any other value above 1 lasts 180 seconds; passing 1 just cancels.
    /// </summary>
    public void Booster(int mul)
    {
        if (booster != 1)
        {
            m_refBoosterButton[booster - 2].interactable = true;
            m_refBoosterImage[booster - 2].gameObject.SetActive(true);
            m_refBoosterRemainingTimeText[booster - 2].gameObject.SetActive(false);
            m_refBoosterHintText.transform.parent.gameObject.SetActive(false);
        }
        booster = mul;
        if (mul != 1)
        {

            m_refBoosterImage[mul - 2].gameObject.SetActive(false);
            m_refBoosterButton[mul - 2].interactable = false;
            m_refBoosterRemainingTimeText[mul - 2].gameObject.SetActive(true);

            m_boosterTimeCount = mul == 2 ? 60 : 180;
            m_refBoosterHintText.text = "x" + mul;
            m_refBoosterHintText.transform.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Not zero-padded, e.g. 125.7 seconds gives "2 : 5".
    /// </summary>
    string GetTimeStr(float time)
    {
        int min = (int)(time / 60);
        int sec = (int)(time % 60);

        return string.Format("{0} : {1}", min, sec);
    }

    /// <summary>
    /// Counts down the active booster; once it passes below zero it restores that booster's button,
    /// image and hint, and returns to multiplier 1.
    /// </summary>
    private void UpdateBooster()
    {
        if (booster == 1)
        {
            return;
        }

        m_boosterTimeCount -= Time.deltaTime;

        if (m_boosterTimeCount < 0)
        {
            m_refBoosterButton[booster - 2].interactable = true;
            m_refBoosterImage[booster - 2].gameObject.SetActive(true);
            m_refBoosterRemainingTimeText[booster - 2].gameObject.SetActive(false);
            m_refBoosterHintText.transform.parent.gameObject.SetActive(false);

            booster = 1;
        }
        else
        {
            m_refBoosterRemainingTimeText[booster - 2].text = GetTimeStr(m_boosterTimeCount);
        }

    }

    /// <summary>
    /// The wait time comes from the level before the increment, e.g. leaving level 0 sets 30
    /// seconds. The toggle at the new level index is unlocked and its lock label removed, but only
    /// while that index is below the number of skins.
    /// </summary>
    public void LevelUp()
    {
        m_refLevelSilder.value = 0;
        levelUpWaitTime = GetLevelUpWaitTime(m_level);
        levelUpWaitTimeCount = 0;
        ++m_level;
        m_levelText.GetComponent<LocalizationText>().UpdateText();
        if (gearCongif.Length > m_level)
        {
            Transform t = m_refGearlevelParent.GetChild(m_level);
            t.GetComponent<Toggle>().interactable = true;
            Destroy(t.GetComponentInChildren<Text>().gameObject);
        }
        // Stays disabled until CheckLevelUpAndUpdate sees the new wait time filled.
        m_refLevelUpButton.interactable = false;
    }

    public void GearSpeedUp()
    {

        // Each purchase pays through UpdateMoney, whose button check still sees the old level, so
        // CheckUpButton runs again once the level and its price have changed.
        ulong cost = GetSpeedMoney(m_gearSpeedLevel);
        if (cost <= m_money)
        {
            UpdateMoney(m_money - cost);
            UpdateGearSpeedLevel(m_gearSpeedLevel + 1);
            CheckUpButton();
        }
    }

    public void PowerUp()
    {
        ulong cost = GetPowerMoney(m_powerLevel);
        if (cost <= m_money)
        {

            UpdateMoney(m_money - cost);
            UpdatePowerLevel(m_powerLevel + 1);
            CheckUpButton();
        }
    }

    public void GravityUp()
    {
        ulong cost = GetGravityMoney(m_gravityLevel);
        if (cost <= m_money)
        {
            UpdateMoney(m_money - cost);
            UpdateGravityLevel(m_gravityLevel + 1);

            CheckUpButton();
        }
    }

    public void ToothUp()
    {
        ulong cost = GetToothsMoney(m_toothLevel);
        if (cost <= m_money)
        {
            UpdateMoney(m_money - cost);
            UpdateToothLevel(m_toothLevel + 1);

            CheckUpButton();
        }
    }
    public void ToothSizeUp()
    {
        ulong cost = GetSizeMoney(m_toothSizeLevel);
        if (cost <= m_money)
        {
            UpdateMoney(m_money - cost);
            UpdateToothSizeLevel(m_toothSizeLevel + 1);

            CheckUpButton();
        }
    }
    public void MarketingUp()
    {
        ulong cost = GetMarketingMoney(m_marketingLevel);
        if (cost <= m_money)
        {
            UpdateMoney(m_money - cost);
            UpdateMarketingLevel(m_marketingLevel + 1);

            CheckUpButton();
        }
    }

    public void AddSpeedUPTime(float time)
    {
        // Time is added on top of what is left, but never beyond speedUPMaxTime.
        m_speedUPTimeCount += time;

        if (m_speedUPTimeCount > speedUPMaxTime)
        {
            m_speedUPTimeCount = speedUPMaxTime;
        }
    }

    public float GetCurrentSpeedUP()
    {

        // 2 while speed-up time remains, else 1, lowered by 0.3 times the slowdown, e.g. speed-up
        // with GetCurrentSpeedDown 0.5 gives 2 - 0.15 = 1.85.
        return (m_speedUPTimeCount > 0.1 ? 2 : 1) - (1 - m_speedDown.GetCurrentSpeedDown()) * 0.3f;
    }

    /// <summary>
    /// Every money change after Start goes through here, keeping both labels and the six buttons in
    /// step.
    /// </summary>
    private void UpdateMoney(ulong value)
    {
        m_money = value;
        m_refMoneyText.text = "$ " + GetMoneyString(m_money);
        m_refMoneyShortText.text = GetMoneyStringShort(m_money);
        CheckUpButton();
    }

    private void UpdateGearSpeedLevel(int level)
    {

        m_gearSpeedLevel = level;
        gearSpeed = GetSpeed(level);
        // The label shows the raw table value; the gears get the value scaled by 6.
        m_refGearSpeedText.text = gearSpeed.ToString();
        gearSpeed = gearSpeed * 360 / 60;
        foreach (Gear item in m_refGears)
        {
            item.speed = gearSpeed;
        }

        // Float division gives the curve position, e.g. level 5 in a 20-row table gives 0.25.
        m_curvePoint = (float)level / config[(int)ItemType.Speed].Length;
        m_currentForce = forceCurve4Square.Evaluate(m_curvePoint) * (maxForce - minForce);


        ulong cost = GetSpeedMoney(level);
        // A price of 0 marks the top row, and the label then reads "MAX".
        m_refGearSpeedMoneyText.text = ((cost != 0) ? GetMoneyStringShort(cost) : "MAX");
    }

    private void UpdatePowerLevel(int level)
    {
        m_powerLevel = level;
        power = GetPower(m_powerLevel);
        m_refPowerText.text = power.ToString();

        ulong cost = GetPowerMoney(level);
        m_refPowerMoneyText.text = ((cost != 0) ? GetMoneyStringShort(cost) : "MAX");
    }

    private void UpdateGravityLevel(int level)
    {
        m_gravityLevel = level;
        m_gravity = GetGravity(m_gravityLevel);
        // Sets the global 2D gravity straight down, e.g. a table value of 9.8 gives (0, -9.8).
        Physics2D.gravity = new Vector2(0, -m_gravity);
        m_refGravityText.text = m_gravity.ToString();

        ulong cost = GetGravityMoney(level);
        m_refGravityMoneyText.text = ((cost != 0) ? GetMoneyStringShort(cost) : "MAX");
    }

    private void UpdateToothLevel(int level)
    {
        m_toothLevel = level;
        foreach (Gear item in m_refGears)
        {
            // Passes the difference between the table's tooth count and each gear's current count,
            // in the color of the selected skin.
            item.AddTooths(GetTooths(m_toothLevel) - item.tooths.Count, gearCongif[m_gearIndex].toothColor);
        }
        m_refToothText.text = GetTooths(m_toothLevel).ToString();

        ulong cost = GetToothsMoney(m_toothLevel);
        if (cost == 0)
        {
            m_refToothMoneyText.text = "MAX";
        }
        else
        {
            // While the level gate is not met, the label shows the display level required instead
            // of the price, e.g. tooth level 2 shows "10 Level".
            if (m_level < (level * 5 - 1))
            {
                m_refToothMoneyText.text = (level * 5).ToString() + " Level";
            }
            else
            {
                m_refToothMoneyText.text = GetMoneyStringShort(cost);
            }
        }
    }

    
    private void UpdateToothSizeLevel(int level)
    {
        m_toothSizeLevel = level;
        foreach (Gear item in m_refGears)
        {
            // The table stores tenths, e.g. 15 becomes a size of 1.5.
            item.UpdateToothSize(((float)GetToothSize(m_toothSizeLevel)) / 10);
        }
        ulong cost = GetSizeMoney(m_toothSizeLevel);
        m_refToothSizeText.text = this.GetToothSize(m_toothSizeLevel).ToString();
        m_refToothSizeMoneyText.text = ((cost != 0) ? GetMoneyStringShort(cost) : "MAX");

    }

    private void UpdateMarketingLevel(int level)
    {
        m_marketingLevel = level;

        marketing = GetMarketing(level);

        ulong cost = GetMarketingMoney(m_marketingLevel);
        m_refMarketingMoneyText.text = ((cost != 0) ? GetMoneyStringShort(cost) : "MAX");


        m_refMarketingText.text = GetMarketing(m_marketingLevel).ToString();
    }

    /// <summary>
    /// Index must be valid for both gearCongif and m_refGearImages, so Start builds the images
    /// before calling this.
    /// </summary>
    public void SetGear(int index)
    {
        foreach (Gear item in m_refGears)
        {
            item.UpdateToothColor(gearCongif[index].toothColor);
            item.GetComponent<SpriteRenderer>().sprite = m_refGearImages[index].sprite;
        }
        m_gearIndex = index;
    }

    /// <summary>
    /// Grows by half per level: 0 gives 30, 1 gives 45, 2 gives 67.5 seconds.
    /// </summary>
    private float GetLevelUpWaitTime(int level)
    {
        float initTime = 30;
        for (int x = 0; x != level; x++)
        {
            initTime += initTime * 0.5f;
        }
        return initTime;
    }

    /// <summary>
    /// These getters index the table directly, so the level must be inside it.
    /// </summary>
    private float GetGravity(int level)
    {
        return config[(int)ItemType.Gravity][level].value;
    }

    private int GetTooths(int level)
    {
        return (int)config[(int)ItemType.Tooths][level].value;
    }
    private int GetToothSize(int level)
    {
        return (int)config[(int)ItemType.Size][level].value;
    }

    private int GetSpeed(int level)
    {
        return (int)config[(int)ItemType.Speed][level].value;
    }

    private float GetPower(int level)
    {
        return config[(int)ItemType.Power][level].value;
    }

    public int GetMarketing(int level)
    {
        return (int)config[(int)ItemType.Marketing][level].value;
    }
    private string GetMoneyStringShort(ulong m)
    {
        // Values are truncated, not rounded, to one decimal, e.g. 12345 → 123.45 → 123 → 12.3 →
        // "12.3k".
        if (m < 999)
        {
            return m.ToString();
        }

        if (m < 999999)
        {
            return ((ulong)(m * 0.01) * 0.1).ToString() + "k";
        }
        if (m < 999999999)
        {
            return ((ulong)(m * 0.00001) * 0.1).ToString() + "m";
        }
        if (m < 999999999999)
        {
            return ((ulong)(m * 0.00000001) * 0.1).ToString() + "b";
        }
        return ((ulong)(m * 0.00000000001) * 0.1).ToString() + "t";
    }
    #region 各项价格
    private ulong GetGravityMoney(int level)
    {
        return config[(int)ItemType.Gravity][level].money;
    }

    private ulong GetToothsMoney(int level)
    {
        return config[(int)ItemType.Tooths][level].money;
    }
    private ulong GetSizeMoney(int level)
    {
        return config[(int)ItemType.Size][level].money;
    }
    private ulong GetSpeedMoney(int level)
    {
        return config[(int)ItemType.Speed][level].money;
    }

    private ulong GetPowerMoney(int level)
    {
        // Past the end of the table the price becomes level * 100, e.g. level 30 costs 3000.
        if (level < config[(int)ItemType.Power].Length)
        {
            return config[(int)ItemType.Power][level].money;
        }
        return (ulong)(level * 100);
    }

    public ulong GetMarketingMoney(int level)
    {
        if (level < config[(int)ItemType.Marketing].Length)
        {
            return config[(int)ItemType.Marketing][level].money;
        }
        // Past the end of the table the price is 0, which the label shows as "MAX".
        return 0;
    }
    #endregion

    /// <summary>
    /// Per-skin sprite and tooth color, set in the inspector.
    /// </summary>
    [Serializable]
    public class GearConfig
    {
        public Sprite sprite;
        public Color toothColor;
    }
    [Serializable]
    public struct Config
    {
        public float value;
        public ulong money;
    }
    /// <summary>
    /// Each bucket counts as at least 6, and the sum divided by (3 * interval) gives income per
    /// second. E.g. buckets 0, 30, 60 with interval 10 give 96 / 30 = 3.2, so 100 seconds yield
    /// 320. The result is never below 100.
    /// </summary>
    public ulong GetEarnedWhileYouWereAway(long time)
    {
        double avg = 0;
        foreach (var item in earned)
        {
            avg += item <= 6 ? 6 : item;
        }
        avg /= (earned.Length * interval);
        Debug.Log("GetEarnedWhileYouWereAway" + earned);
        ulong value = (ulong)(avg * time);
        return value > 100 ? value : 100;
    }

    public float ForceMul
    {
        get
        {

            // Mirrors GetCurrentSpeedUP with 1.5 instead of 2, applied only to the curve part
            // above minForce.
            return minForce + m_currentForce * ((m_speedUPTimeCount > 0.1 ? 1.5f : 1) - (1 - m_speedDown.GetCurrentSpeedDown()) * 0.3f);
        }
    }

    private string GetMoneyString(ulong value)
    {
        try
        {
            // Inserts commas from the left. E.g. 1234567 has 7 digits, so pre is 1 and there are 2
            // groups; this gives "1,234567", then a comma at index 5 gives "1,234,567". For
            // 123456, pre becomes -1, so the only comma lands at index 3: "123,456".
            string valueStr = value.ToString();
            if (valueStr.Length > 3)
            {
                int pre = valueStr.Length % 3;
                int groupCount = valueStr.Length / 3;
                if (pre != 0)
                {
                    valueStr = valueStr.Insert(pre, ",");
                }
                else
                {
                    pre = -1;
                }

                for (int x = 0; x < groupCount - 1; x++)
                {
                    pre += (1 + 3);
                    valueStr = valueStr.Insert(pre, ",");
                }
            }
            return valueStr;
        }
        catch (Exception)
        {
            return "null";
        }
    }

    /// <summary>
    /// Keys must match those read in Start; money is stored as a string because it is a ulong.
    /// </summary>
    private void SaveData()
    {
        PlayerPrefs.SetInt("Level", m_level);
        PlayerPrefs.SetString("Money", m_money.ToString());
        PlayerPrefs.SetInt("GravityLevel", m_gravityLevel);
        PlayerPrefs.SetInt("SpeedLevel", m_gearSpeedLevel);
        PlayerPrefs.SetInt("PowerLevel", m_powerLevel);
        PlayerPrefs.SetInt("ToothLevel", m_toothLevel);
        PlayerPrefs.SetInt("GearIndex", m_gearIndex);
        for (int x = 0; x != earned.Length; x++)
        {
            PlayerPrefs.SetString("Earned" + x, earned[x].ToString());
        }
        PlayerPrefs.SetInt("ToothSizeLevel", m_toothSizeLevel);
        PlayerPrefs.SetInt("MarketingLevel", m_marketingLevel);
    }

    /// <summary>
    /// Each FBLog_ method sends the same event name to both analytics services, with the relevant
    /// level, id or type as the parameter.
    /// </summary>
    public void FBLog_Click_LevelUp()
    {
        Umeng.Analytics.Event("Click_LevelUp", m_level.ToString());
        FirebaseAnalytics.LogEvent("Click_LevelUp", "Level", m_level);
    }
    public void FBLog_Click_Boost_2()
    {
        Umeng.Analytics.Event("Click_Boost_2");
        FirebaseAnalytics.LogEvent("Click_Boost_2");
    }
    public void FBLog_Click_Boost_3()
    {
        Umeng.Analytics.Event("Click_Boost_3");
        FirebaseAnalytics.LogEvent("Click_Boost_3");
    }


    public void FBLog_Click_Speed()
    {
        Umeng.Analytics.Event("Click_Speed", m_gearSpeedLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_Speed", "Level", m_gearSpeedLevel);
    }

    public void FBLog_Click_Power()
    {
        Umeng.Analytics.Event("Click_Power", m_powerLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_Power", "Level", m_powerLevel);
    }

    public void FBLog_Click_Tooths()
    {
        Umeng.Analytics.Event("Click_Tooths", m_toothLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_Tooths", "Level", m_toothLevel);
    }
    public void FBLog_Click_ToothSize()
    {
        Umeng.Analytics.Event("Click_ToothSize", m_toothSizeLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_ToothSize", "Level", m_toothSizeLevel);
    }

    public void FBLog_Click_Gravity()
    {
        Umeng.Analytics.Event("Click_Gravity", m_gravityLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_Gravity", "Level", m_gravityLevel);
    }
    public void FBLog_Click_Marketing()
    {
        Umeng.Analytics.Event("Click_Marketing", m_marketingLevel.ToString());
        FirebaseAnalytics.LogEvent("Click_Marketing", "Level", m_marketingLevel);
    }

    public void FBLog_Click_Special()
    {
        Umeng.Analytics.Event("Click_Special");
        FirebaseAnalytics.LogEvent("Click_Special");
    }
    public void FBLog_Click_Bonus()
    {
        Umeng.Analytics.Event("Click_Bonus");
        FirebaseAnalytics.LogEvent("Click_Bonus");
    }

    public void FBLog_Click_DoubleSpeed()
    {
        Umeng.Analytics.Event("Click_DoubleSpeed");
        FirebaseAnalytics.LogEvent("Click_DoubleSpeed");
    }

    public void FBLog_Click_Skin(int id)
    {
        Umeng.Analytics.Event("Chose_Skin", id.ToString());
        FirebaseAnalytics.LogEvent("Chose_Skin", "ID", id);
    }
    public void FBLog_Click_Collect(string type)
    {
        Umeng.Analytics.Event("Click_Collect", type);
        FirebaseAnalytics.LogEvent("Click_Collect", "Type", type);
    }
    public void FBLog_Click_Collect2(string type)
    {
        Umeng.Analytics.Event("Click_Collect2", type);
        FirebaseAnalytics.LogEvent("Click_Collect2", "Type", type);
    }

    /// <summary>
    /// The flag persists the purchase so Start removes the ads object on later runs.
    /// </summary>
    public void RemoveAds()
    {
        PlayerPrefs.SetInt("remove_ad", 1);
        if (m_removeAdsGO)
        {
            Destroy(m_removeAdsGO);
            m_removeAdsGO = null;
        }
    }

    /// <summary>
    /// Shows the bonus after the wait, then starts a fresh copy with a new random delay, so the
    /// cycle repeats.
    /// </summary>
    System.Collections.IEnumerator BonusCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        m_refBonus.SetActive(true);
        StartCoroutine(BonusCoroutine(UnityEngine.Random.Range(bonusMinTime, bonusMaxTime)));

    }
    /// <summary>
    /// Spawns a rare square after each random wait and schedules the next one the same way.
    /// </summary>
    System.Collections.IEnumerator RareCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        SpawnRareSquare();
        StartCoroutine(RareCoroutine(UnityEngine.Random.Range(rareMinTime, rareMaxTime)));
    }
}
