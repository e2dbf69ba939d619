using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the example's scene in a fresh save folder, and clears the engine after.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_save = Path.Combine(Path.GetTempPath(), "gear-tests", Guid.NewGuid().ToString("N"));

    /// <summary>Writes progress into the save folder before the game starts: key and value pairs.</summary>
    protected void Save(params object[] pairs)
    {
        Application.persistentDataPath = m_save;
        for (int x = 0; x < pairs.Length; x += 2)
        {
            if (pairs[x + 1] is int)
            {
                PlayerPrefs.SetInt((string)pairs[x], (int)pairs[x + 1]);
            }
            else
            {
                PlayerPrefs.SetString((string)pairs[x], (string)pairs[x + 1]);
            }
        }
    }

    /// <summary>Builds the scene, lets tune change the scene's values, and runs the first frames.</summary>
    protected GM Start(Action<GM> tune = null)
    {
        GM gm = Scene.Build(m_save);
        tune?.Invoke(gm);
        EngineLoop.Advance(0.1f);
        return gm;
    }

    protected static string Do(string command)
    {
        return Player.Do(command);
    }

    protected static GameObject Find(string name)
    {
        return EngineLoop.Objects.First(g => g.name == name);
    }

    /// <summary>The text of the active Text of that name.</summary>
    protected static string Text(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    }

    protected static bool Clickable(string name)
    {
        GameObject go = Find(name);
        return go.activeInHierarchy && go.GetComponent<Selectable>().interactable;
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    protected static ulong Money(GM gm)
    {
        return Field<ulong>(gm, "m_money");
    }

    /// <summary>Runs the game a second at a time until the condition holds, at most for seconds.</summary>
    protected static bool WaitFor(Func<bool> condition, int seconds)
    {
        for (int x = 0; x != seconds && !condition(); x++)
        {
            EngineLoop.Advance(1);
        }
        return condition();
    }

    public void Dispose()
    {
        EngineLoop.Clear();
        if (Directory.Exists(m_save))
        {
            Directory.Delete(m_save, true);
        }
    }
}
