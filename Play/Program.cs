/*
 * Drives the game from a console: Main starts a fresh game with MainMenu loaded, then hands each
 * input line to Run until input ends or a command asks to stop. Run splits the line into words and
 * dispatches them: tick advances the engine a number of frames, press and release fire or cancel
 * actions on the scene's PlayerInput, click calls a public method on an active component, and show
 * prints the active panels, the player, the level, the points and the listed objects. Start clears
 * the engine and the static game flags, so it can begin a new game at any time.
 */
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's host part. Builds the scenes, loads MainMenu, then runs one typed command a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Names that press and release accept; any other name is refused before the action asset is
    /// indexed.
    /// </summary>
    static readonly string[] Actions = { "Movement", "MousePosition", "Jump", "Levitate", "Attack", "Interact", "Drop", "Stats", "Pause", "Perspective" };
    /// <summary>
    /// Tags that show prints with positions; enemies are matched by their controller component
    /// instead, whatever their tag.
    /// </summary>
    static readonly string[] Shown = { "EntryPortal", "LeavePortal", "TavernPortal", "Item", "Barrel", "DamageProjectile", "DropSplash", "EnemyWeapon", "Boss" };

    public static void Main()
    {
        Start();
        string line;
        // Stops at end of input, when ReadLine gives null, or once Run returns false.
        while ((line = Console.ReadLine()) != null && Run(line)) { }
    }

    /// <summary>A new game: nothing left of an earlier one, and the main menu loaded.</summary>
    public static void Start()
    {
        // Engine.Reset comes first so no object of an earlier game is left; the static fields
        // after it outlive scene loads, so they are set back by hand.
        Engine.Reset();
        FlipManager.flipped = false;
        GameOverManager.gameOver = false;
        LevelManager.levelNumber = 0;
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>Runs one command; false once the game ends.</summary>
    public static bool Run(string line)
    {
        // Splits on spaces only and drops empty words, so repeated spaces are harmless; a blank
        // line does nothing and keeps the loop going.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // Looked up again for each command because a scene load can replace the player; it is null
        // when no active object has a PlayerInput.
        PlayerInput input = Object.FindAnyObjectByType<PlayerInput>();
        // A FormatException comes from a number that will not parse, in press or in click's
        // arguments, and is reported rather than ending the loop.
        try { return Run(words, input); }
        catch (FormatException) { Console.WriteLine($"No such command: {line.Trim()}."); }
        return true;
    }

    static bool Run(string[] words, PlayerInput input)
    {
        switch (words[0])
        {
            case "quit":
                return false;
            // Needs exactly one integer, e.g. tick 60 runs 60 frames; a negative count runs none,
            // and ticking stops early once a quit is requested.
            case "tick" when words.Length == 2 && int.TryParse(words[1], out int frames):
                for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Tick();
                break;
            case "show":
                Show();
                break;
            // These two checks must stay ahead of the plain press and release cases, which index
            // the actions and use input unchecked.
            case "press" or "release" when words.Length < 2 || !Actions.Contains(words[1]):
                Console.WriteLine($"No such action: {words.ElementAtOrDefault(1)}.");
                break;
            case "press" or "release" when input == null:
                Console.WriteLine($"No player takes input in {SceneManager.loadedScene}.");
                break;
            case "press":
                // Four words give a Vector2, e.g. press Movement 0 -1 performs Movement with (0,
                // -1); any other length performs it with null, as for a button.
                input.actions[words[1]].Perform(words.Length == 4 ? new Vector2(Number(words[2]), Number(words[3])) : null);
                break;
            case "release":
                input.actions[words[1]].Cancel();
                break;
            case "click" when words.Length >= 3:
                Click(words[1], words[2], words.Skip(3).ToArray());
                break;
            default:
                Console.WriteLine($"No such command: {string.Join(' ', words)}.");
                break;
        }
        // Every command but quit ends here, so one that requests a quit also ends Main's loop.
        return !Application.quitRequested;
    }

    /// <summary>
    /// The invariant culture makes a dot the decimal separator on any locale; 0,5 throws
    /// FormatException.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // A UI button: calls the public method of the component in the loaded scene.
    static void Click(string componentName, string methodName, string[] arguments)
    {
        // Takes the first component, in Engine.Objects order, whose type name without namespace
        // matches exactly; components on inactive objects are never found.
        Component component = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>())
            .FirstOrDefault(c => c.GetType().Name == componentName);
        MethodInfo method = component?.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
        // The method must take exactly as many parameters as words follow its name.
        if (component == null) Console.WriteLine($"No such component: {componentName}.");
        else if (method == null || method.GetParameters().Length != arguments.Length) Console.WriteLine($"No such method: {componentName}.{methodName}.");
        else
        {
            // Each argument is parsed as an int; an exception thrown inside the method arrives
            // wrapped in TargetInvocationException and its inner exception is logged, so the loop
            // goes on.
            try { method.Invoke(component, arguments.Select(a => (object)int.Parse(a)).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    static void Show()
    {
        Console.WriteLine($"scene: {SceneManager.loadedScene}");
        foreach (GameObject panel in Scenes.Panels.Where(p => p.activeInHierarchy))
        {
            // Reads only direct children of each active panel: text prints as name=text, a slider
            // as name=value with at most two decimals (0.333 gives 0.33), other children are left
            // out.
            var values = Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).gameObject)
                .Select(c => c.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI t ? $"{c.name}={t.text}"
                    : c.GetComponent<Slider>() is Slider s ? $"{c.name}={s.value.ToString("0.##", CultureInfo.InvariantCulture)}" : null);
            Console.WriteLine($"panel {panel.name}: {string.Join("; ", values.Where(v => v != null))}");
        }
        if (Object.FindAnyObjectByType<PlayerHit>() is PlayerHit player)
        {
            string weapon = ActiveStaff(player);
            Console.WriteLine($"player: {player.transform.position} health {player.health.ToString("0.#", CultureInfo.InvariantCulture)} weapon {weapon}");
        }
        Console.WriteLine($"level: {LevelManager.levelNumber}");
        if (DataManager.Instance != null) Console.WriteLine($"points: {DataManager.Instance.PlayerData.points}");
        // An object with an enemy controller prints as Enemy whatever its tag; others print only
        // when their tag is in Shown.
        foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy))
            if (Shown.Contains(go.tag) || go.GetComponent<EnemyControllerBase>() != null)
                Console.WriteLine($"{(go.GetComponent<EnemyControllerBase>() != null ? "Enemy" : go.tag)}: {go.transform.position}");
    }

    /// <summary>
    /// The first active direct child whose name starts with Staff, in child order, or none.
    /// </summary>
    static string ActiveStaff(PlayerHit player)
    {
        for (int i = 0; i < player.transform.childCount; i++)
        {
            GameObject child = player.transform.GetChild(i).gameObject;
            if (child.name.StartsWith("Staff") && child.activeSelf) return child.name;
        }
        return "none";
    }
}
