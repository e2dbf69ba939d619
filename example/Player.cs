using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Plays the player's part: carries out a typed command and tells what the screen shows.</summary>
    public static class Player
    {
        /// <summary>Carries out one command and returns the screen after it, or null after quit.</summary>
        public static string Do(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words.Length > 0 ? words[0] : "")
            {
                case "wait":
                    EngineLoop.Advance(float.Parse(argument, CultureInfo.InvariantCulture));
                    return Screen();
                case "click":
                    return Click(argument) + Screen();
                case "focus":
                    EngineLoop.SendFocus(argument == "on");
                    return Screen();
                case "quit":
                    EngineLoop.SendQuit();
                    return null;
                default:
                    return "commands: wait SECONDS, click NAME [N], focus off, focus on, quit\n";
            }
        }

        /// <summary>
        /// Clicks the Nth Button, Toggle or square of that name (the first when no N is given; active ones first),
        /// as the event system would: only an active, interactable one. Returns a line when the click is refused.
        /// </summary>
        private static string Click(string argument)
        {
            string name = argument;
            int index = 0;
            int space = argument.LastIndexOf(' ');
            if (space > 0 && int.TryParse(argument.Substring(space + 1), out index))
            {
                name = argument.Substring(0, space);
            }
            GameObject target = EngineLoop.Objects.Where(g => g.name == name && (g.GetComponent<Selectable>() != null || g.GetComponent<Square>() != null))
                .OrderBy(g => !g.activeInHierarchy).ElementAtOrDefault(index);
            if (target == null)
            {
                return "refused: nothing to click named " + argument + "\n";
            }
            var control = target.GetComponent<Selectable>();
            if (!target.activeInHierarchy || (control != null && !control.interactable))
            {
                return "refused: " + argument + " is not " + (target.activeInHierarchy ? "interactable" : "active") + "\n";
            }
            try
            {
                if (control is Button)
                {
                    ((Button)control).onClick.Invoke();
                }
                else if (control is Toggle)
                {
                    var toggle = (Toggle)control;
                    toggle.isOn = toggle.group != null || !toggle.isOn;
                }
                else
                {
                    target.GetComponent<Square>().OnClickRareSquare();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return "";
        }

        /// <summary>Every active Text as "name: text", the interactable buttons, the open panels and the field.</summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                screen.AppendLine(text.name + ": " + text.text);
            }
            screen.AppendLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s.interactable).Select(s => s.name)));
            screen.AppendLine("panels: " + string.Join(" ", Scene.Panels.Where(p => p.activeSelf).Select(p => p.name)));
            Square[] squares = UnityEngine.Object.FindObjectsOfType<Square>();
            screen.AppendLine("field: " + squares.Length + " squares" + (squares.Any(s => s.isRare) ? ", RareSquare" : ""));
            return screen.ToString();
        }
    }
}
