using System.Reflection;
using UnityEngine;

// The game keeps static state: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the start's commands and returns what it printed.</summary>
public static class Game
{
    public static string Play(params string[] commands)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        // The finally puts the real console back even when a command throws, so later output is
        // not swallowed.
        try { foreach (string command in commands) Program.Run(command); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static T Find<T>() where T : Object => Object.FindAnyObjectByType<T>();

    public static Transform Player => Find<PlayerController>().transform;

    /// <summary>
    /// Only active objects that carry an enemy controller count.
    /// </summary>
    public static EnemyControllerBase[] Enemies =>
        Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<EnemyControllerBase>()).Where(e => e != null).ToArray();

    /// <summary>
    /// Returns null when no active object has the tag.
    /// </summary>
    public static GameObject Tagged(string tag) => Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));

    /// <summary>A new game walked from the main menu into the Tavern.</summary>
    public static string Tavern()
    {
        Program.Start();
        return Play("tick 1", "click MenuManager ChangeToLobby", "tick 1");
    }

    /// <summary>A run's first level, entered through the Tavern's portal: its cave from a fixed seed, the player on its entry portal.</summary>
    public static string Level(int seed = 1)
    {
        string log = Tavern();
        // Standing on the portal for one tick moves the game into the level scene.
        Player.position = Tagged("TavernPortal").transform.position;
        log += Play("tick 1");
        // The seed is set once the scene change has created the generator and before the ticks
        // that build the cave, so one seed always gives the same cave.
        typeof(MapGenerator).GetField("seed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Find<MapGenerator>(), seed);
        UnityEngine.Random.InitState(seed);
        return log + Play("tick 5");
    }
}
