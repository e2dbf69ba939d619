/*
 * Loads localized strings from XML files in the persistent data folder into one table per
 * SystemLanguage, and serves text and fonts for the current language. When that folder is missing,
 * it reads a language list from StreamingAssets and copies each listed file into the persistent
 * folder. Once the last copy finishes, it calls Load again. After loading it switches to the
 * device language and notifies listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class SimpleLocalization : MonoBehaviour
{
    #region Static Instance
    static SimpleLocalization m_instance = null;
    /// <summary>
    /// 单例
    /// </summary>
    public static SimpleLocalization Instance
    {
        get
        {
            if (m_instance == null)
            {
                // A prefab with this name and this component must exist in Resources. Load runs
                // right after creation, so fontList and the default language come from that
                // prefab.
                m_instance = Instantiate(Resources.Load<GameObject>("SimpleLocalization")).GetComponent<SimpleLocalization>();
                m_instance.Load();
            }
            return m_instance;
        }
    }
    #endregion

    /// <summary>
    /// 语言与字体对应列表
    /// </summary>
    public List<FontInfo> fontList;

    /// <summary>
    /// 字体语言对应信息,此类为了序列化
    /// </summary>
    [Serializable]
    public class FontInfo
    {
        public Font font;
        public SystemLanguage Language;
    }

    /// <summary>
    /// 是否加载完成
    /// </summary>
    bool m_isLoad;
    /// <summary>
    /// 是否完成加载
    /// </summary>
    public bool IsLoad
    {
        get
        {
            return m_isLoad;
        }
    }

    /// <summary>
    /// 本地化数据
    /// </summary>
    Dictionary<SystemLanguage, Dictionary<string, string>> m_textDict;
    /// <summary>
    /// 当前语言
    /// </summary>
    SystemLanguage m_language = SystemLanguage.English;
    /// <summary>
    /// 当前语言
    /// </summary>
    public SystemLanguage Language
    {
        get
        {
            return m_language;
        }
    }
    /// <summary>
    /// 默认语言
    /// </summary>
    public SystemLanguage k_defaultLanguage = SystemLanguage.English;
    /// <summary>
    /// 语言回调
    /// </summary>
    event Action<SystemLanguage> m_languageListener;

    /// <summary>
    /// 添加语言回调
    /// </summary>
    /// <param name="listener"></param>
    public void AddListener(Action<SystemLanguage> listener)
    {
        // Listeners are called only from SetLanguage, so one added after loading hears nothing
        // until the next change.
        m_languageListener += listener;
    }

    /// <summary>
    /// 移除语言回调
    /// </summary>
    /// <param name="listener"></param>
    public static void RemoveListener(Action<SystemLanguage> listener)
    {
        if (m_instance != null)
            m_instance.m_languageListener -= listener;
    }

    /// <summary>
    /// 语言列表
    /// </summary>
    List<string> m_languageList = new List<string>();

    /// <summary>
    /// 获取当前语言字体
    /// </summary>
    /// <returns></returns>
    public Font GetFont()
    {
        return GetFont(m_language);
    }

    /// <summary>
    /// 获取指定语言字体
    /// </summary>
    /// <param name="language"></param>
    /// <returns></returns>
    public Font GetFont(SystemLanguage language)
    {
        //判断是否支持该语言
        SystemLanguage l = language;
        // A language with no loaded text falls back to the default language, so fonts follow the
        // same fallback as GetText. For example, with only English and Japanese loaded, French
        // gets the English font. Returns null when no fontList entry matches.
        if (!m_textDict.ContainsKey(l))
        {
            l = k_defaultLanguage;
        }

        foreach (var item in fontList)
        {
            if (item.Language == l)
            {
                return item.font;
            }
        }
        return null;
    }

    /// <summary>
    /// 设置当前语言
    /// </summary>
    /// <param name="language"></param>
    public void SetLanguage(SystemLanguage language)
    {
        Debug.Log("[Localization] 切换 语言到" + language.ToString());
        m_language = language;
        if (m_languageListener != null)
            m_languageListener(m_language);
    }

    /// <summary>
    /// 获取当前语言文本
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetText(string key)
    {
        return GetText(key, m_language);
    }

    /// <summary>
    /// 获取指定语言文本
    /// </summary>
    /// <param name="key"></param>
    /// <param name="language"></param>
    /// <returns></returns>
    public string GetText(string key, SystemLanguage language)
    {
        Dictionary<string, string> dict = null;
        // Falls back to the default language's table when the requested one is missing. For
        // example, asking for German with only English loaded returns the English string. A key
        // missing from the chosen table yields the string NULL.
        if (m_textDict.TryGetValue(language, out dict) || m_textDict.TryGetValue(k_defaultLanguage, out dict))
        {
            string text="NULL";
            // TryGetValue sets text to null on a miss, overwriting the initial value, hence the
            // null check below.
            dict.TryGetValue(key, out text); 
            return text ?? "NULL";
        }
        return "NULL";
    }

    /// <summary>
    /// 加载
    /// </summary>
    void Load()
    {
        //读取路径
        string dataPath = Application.persistentDataPath + "/Localization/";
        Debug.Log("[Localization] 读取路径" + dataPath);

        //判断路径是否存在
        if (Directory.Exists(dataPath))
        {
            //实例化
            m_textDict = new Dictionary<SystemLanguage, Dictionary<string, string>>();

            //获取文件信息
            DirectoryInfo directory = new DirectoryInfo(dataPath);
            FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);

            Debug.Log(files.Length);
            //读取xml
            for (int i = 0; i < files.Length; i++)
            {
                // Unity .meta files are skipped. Every other file is expected to be XML named
                // after a SystemLanguage value.
                if (files[i].Name.EndsWith(".meta"))
                    continue;
                try
                {
                    Debug.Log("Name:"+files[i].Name);
                    //使用XML读取本地语言数据
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(dataPath + files[i].Name);
                    Dictionary<string, string> dict = null;
                    // The language comes from the file name up to the first dot, so English.xml
                    // gives English. Enum.Parse throws for names that are not SystemLanguage
                    // members, and the catch below then skips that file.
                    string l = files[i].Name.Split('.')[0];
                    SystemLanguage language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), l);
                    // Files for the same language merge into one table. A key repeated in that
                    // table makes Add throw, which stops the rest of that file from loading.
                    if (!m_textDict.TryGetValue(language, out dict))
                    {
                        dict = new Dictionary<string, string>();
                        m_textDict.Add(language, dict);
                    }
                    //循环添加
                    for (XmlNode node = xmlDoc.FirstChild.FirstChild; node != null; node = node.NextSibling)
                    {
                        Debug.Log(node.InnerText);
                        // Entries are the children of the first top-level node. Each adds its name
                        // attribute as the key and its inner text as the value.
                        dict.Add((node as XmlElement).GetAttribute("name"), node.InnerText);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Localization] 读取失败 " + files[i].Name + ": " + e.Message);
                }
            }
            // Loading counts as done even when some files failed, so IsLoad only means that the
            // pass has finished.
            m_isLoad = true;
            //设置当前语言
            SetLanguage(Application.systemLanguage);
        }
        else
        {
            // With no persistent folder yet, the files are copied from StreamingAssets first. They
            // are read through WWW because StreamingAssets can sit inside a package rather than a
            // plain folder on some platforms, such as Android.
            StartCoroutine(LoadConfig());
            Debug.Log("[Localization] 读取路径失败");
        }
    }


    IEnumerator LoadConfig()
    {
        Debug.Log("[Localization]LoadConfig");

        //请求配置文件
        WWW www = new WWW(Application.streamingAssetsPath + "/LanguageConfig.xml");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(www.text);
            for (XmlNode node = xmlDoc.FirstChild.FirstChild; node != null; node = node.NextSibling)
            {
                m_languageList.Add(node.InnerText);
            }

            //对请求到的语言遍历
            Directory.CreateDirectory(Application.persistentDataPath + "/Localization/");
            // Each language gets its own coroutine, and these run concurrently. The list doubles
            // as a count of copies still pending.
            foreach (var name in m_languageList)
            {
                StartCoroutine(LoadText(name));
            }
        }
        else
        {
            Debug.Log("[Localization] LoadConfig 载入失败");
        }
    }

    /// <summary>
    /// 加载语言
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadText(string languageName)
    {
        WWW www = new WWW(Application.streamingAssetsPath + "/Localization/" + languageName + ".xml");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Localization] " + www.text);

            File.WriteAllBytes(Application.persistentDataPath + "/Localization/" + languageName + ".xml", System.Text.Encoding.UTF8.GetBytes(www.text));

        }
        // The name is removed whether or not the download succeeded. The last coroutine to finish
        // calls Load, which now finds the folder created above; with three languages, for example,
        // Load runs after the third completes.
        m_languageList.Remove(languageName);
        if (m_languageList.Count == 0)
        {
            Load();
        }
    }


}
