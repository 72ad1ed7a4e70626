using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and takes the player's taps as typed commands, one a line:
///   HomeHandler.btn_Classic_Click   a tap: the handler's method; an index after it names the
///                                   tapped button (LevelHandler.btn_Level_Click 5)
///   back                            the Back key
///   wait 2                          two seconds of game time pass
///   swipe 1                         the centred page list moves to page 1
///   Level 2                         world 2's map opens, as the World screen would open it
/// After each command but wait, a second of game time passes. It ends on quit or end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Engine.Run(4);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "wait")
            {
                Engine.Run(float.Parse(words[1]));
                continue;
            }
            if (words[0] == "back")
                Input.Press(KeyCode.Escape);
            else if (words[0] == "swipe")
            {
                UICenterOnChild center = (UICenterOnChild)UnityEngine.Object.FindObjectOfType(typeof(UICenterOnChild));
                center.CenterOn(center.transform.GetChild(int.Parse(words[1])));
            }
            else if (words[0] == "Level")
            {
                LevelHandler.world = int.Parse(words[1]);
                SceneManager.LoadSceneAsync(ObjectTag.LEVEL);
            }
            else
                Tap(words[0], words.Length > 1 ? words[1] : null);
            Engine.Run(1);
        }
    }

    /// <summary>
    /// Calls Type.method on the scene's handler of that type, with UIButton.current set to the
    /// button named by the index, or else by the method, as NGUI does; a disabled button takes no tap.
    /// </summary>
    public static void Tap(string command, string index)
    {
        string[] parts = command.Split('.');
        Type type = typeof(HomeHandler).Assembly.GetType(parts[0]);
        UnityEngine.Object handler = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        if (handler == null)
        {
            Console.WriteLine("Nothing on screen answers " + command);
            return;
        }
        GameObject button = GameObject.Find(index ?? parts[1]);
        UIButton.current = button == null ? null : button.GetComponent<UIButton>();
        if (UIButton.current != null && !UIButton.current.isEnabled)
            return;
        try
        {
            type.GetMethod(parts[1]).Invoke(handler, null);
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            Console.WriteLine("Exception: " + e.InnerException);
        }
    }
}
