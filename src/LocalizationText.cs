/*
 * Keeps a UI Text showing the localized string for key, optionally passed through func, along with
 * the font for the current language. It subscribes to language changes in Start and unsubscribes
 * in OnDestroy. UpdateText instead polls each frame until loading has finished, then sets the text
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 多语言 Text
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizationText : MonoBehaviour
{
    //字体组件
    Text textComponent;
    //key值
    public string key;
    //二次自定义过滤方法
    public Func<string, string> func;





    void Start()
    {
        //获取字体组件
        textComponent = GetComponent<Text>();
        //注册语言切换回调
        SimpleLocalization.Instance.AddListener(OnLanguageChange);
        //判断是否加载完成
        if (SimpleLocalization.Instance.IsLoad)
        {
            // Applies the current language right away when the data is already loaded. Otherwise
            // the first SetLanguage call after loading reaches this component through the
            // listener.
            OnLanguageChange(SimpleLocalization.Instance.Language);
        }
    }

    void OnDestroy()
    {
        //注销语言切换回调
        SimpleLocalization.RemoveListener(OnLanguageChange);
    }

    void OnLanguageChange(SystemLanguage language)
    {
        //设置文字
        textComponent.font = SimpleLocalization.Instance.GetFont();
        textComponent.text = func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key));
    }

    bool waitUpdate = false;
    /// <summary>
    /// 等待语言加载完成后刷新文字
    /// </summary>
    public void UpdateText()
    {
        //防止重复请求
        if (!waitUpdate)
        {
            // The flag stays set until WaitLoad finishes, so repeated calls in the meantime start
            // no extra coroutines.
            waitUpdate = true;
            StartCoroutine(WaitLoad());
        }
    }

    /// <summary>
    /// 等待语言加载完成
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitLoad()
    {
        while (!SimpleLocalization.Instance.IsLoad)
        {
            yield return null;
        }
        textComponent.text = func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key));
        waitUpdate = false;
    }

}
