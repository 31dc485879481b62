using System.Reflection;
using UnityEngine;

/// <summary>One test a job, played through the start's scenes and commands.</summary>
public class JobTests
{
    static string Show() => Game.Play("show");

    [Fact]
    public void MainMenuButtonsAndItsNoticeShownOnce()
    {
        Program.Start();
        Assert.Contains("panel Notice", Game.Play("tick 1", "show"));
        Assert.Contains("panel Settings", Game.Play("click MenuManager GoToSettings", "show"));
        string menu = Game.Play("click MenuManager GoToMenu", "show");
        Assert.Contains("panel Main", menu);
        Assert.DoesNotContain("panel Settings", menu);
        string again = Game.Play("click MenuManager ChangeToLobby", "tick 1", "click PauseMenu ToMainMenu", "tick 1", "show");
        Assert.Contains("scene: MainMenu", again);
        Assert.DoesNotContain("panel Notice", again);
        // Run returns false for a command that quits the game.
        Assert.False(Program.Run("click MenuManager QuitGame"));
    }

    [Fact]
    public void OptionsPanels()
    {
        Program.Start();
        string controls = Game.Play("click MenuManager GoToSettings", "click OptionsMenu GoToControls", "show");
        Assert.Contains("panel Controls", controls);
        Assert.DoesNotContain("panel Options", controls);
        string options = Game.Play("click OptionsMenu GoToOptions", "show");
        Assert.Contains("panel Options", options);
        Assert.DoesNotContain("panel Controls", options);
    }

    [Fact]
    public void UpgradesBoughtInTheTavern()
    {
        Game.Tavern();
        // 15 points buy one upgrade at 10, which leaves 5 and raises the next price to 20.
        DataManager.Instance.PlayerData.points = 15;
        // Walking right for 80 ticks reaches the upgrade stand, and walking back closes the panel.
        string menu = Game.Play("press Movement 1 0", "tick 80", "release Movement", "show");
        Assert.Contains("panel Upgrade: Damage=DAMAGE: 1.0 -> 1.1; DamagePurchase=PURCHASE (10)", menu);
        Assert.Contains("MovementPurchase=PURCHASE (10)", Game.Play("click UpgradeMenu AddStat 0", "tick 1", "show"));
        Assert.Contains("DamagePurchase=PURCHASE (20)", Show());
        Assert.Equal(1.1f, DataManager.Instance.PlayerData.damage, 4);
        Assert.Equal(5, DataManager.Instance.PlayerData.points);
        Assert.DoesNotContain("panel Upgrade", Game.Play("press Movement -1 0", "tick 40", "show"));
    }

    [Fact]
    public void CharacterAndWeaponPanels()
    {
        Game.Tavern();
        string open = Game.Play("press Stats", "show");
        Assert.Contains("panel Character: Damage=1; AttackSpeed=1; Movement=150; Jump=100; Levitation=100; Health=100; Mana=100", open);
        Assert.DoesNotContain("panel Weapon", open);
        // Walking up picks up the staff, and that adds the weapon panel to the open character
        // panel.
        Assert.Contains("panel Weapon: Name=Staff_1; Damage=", Game.Play("press Movement 0 1", "tick 70", "show"));
        string closed = Game.Play("press Stats", "show");
        Assert.DoesNotContain("panel Character", closed);
        Assert.DoesNotContain("panel Weapon", closed);
        Game.Level(); // a scene later the same key opens the panel
        Assert.Contains("panel Character", Game.Play("press Stats", "show"));
    }

    [Fact]
    public void HudShowsHealthPointsAndLevel()
    {
        Game.Level();
        Assert.Contains("panel HUD: Health=1; Points=0; Level=1", Show());
        // The EnemyWeapon tag is on the spikes, so standing there costs health.
        Game.Player.position = Game.Tagged("EnemyWeapon").transform.position;
        DataManager.Instance.PlayerData.points = 25;
        string shown = Game.Play("tick 2", "show");
        float health = Game.Find<PlayerHit>().health;
        Assert.True(health < 100);
        // The HUD shows health as a fraction of 100 with up to two decimals in invariant culture,
        // so 75 health prints as 0.75.
        Assert.Contains($"panel HUD: Health={(health / 100).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}; Points=25; Level=1", shown);
    }

    [Fact]
    public void TavernPortalEntersARun()
    {
        // Walking left for 70 ticks reaches the Tavern's portal, which starts level 1.
        string log = Game.Tavern() + Game.Play("press Movement -1 0", "tick 70", "release Movement", "tick 5", "show");
        Assert.Contains("Changing scene ... (Level)", log);
        Assert.Contains("Generating map ... (level: 1)", log);
        Assert.Contains("scene: Level", log);
        Assert.True(Vector3.Distance(Game.Tagged("EntryPortal").transform.position, Game.Player.position) < 0.5f);
    }

    [Fact]
    public void LeavePortalGeneratesTheNextLevel()
    {
        Game.Level();
        Vector3 oldEntry = Game.Tagged("EntryPortal").transform.position;
        Game.Player.position = Game.Tagged("LeavePortal").transform.position;
        string log = Game.Play("tick 5");
        Assert.Contains("Generating map ... (level: 2)", log);
        Assert.Equal(2, LevelManager.levelNumber);
        // After regeneration only the new level's entry portal may stay active.
        Assert.Single(Engine.Objects, g => g.activeInHierarchy && g.CompareTag("EntryPortal"));
        Assert.True(Vector3.Distance(Game.Tagged("EntryPortal").transform.position, Game.Player.position) < 0.5f);
        Assert.NotEqual(oldEntry, Game.Tagged("EntryPortal").transform.position);
        Assert.Equal(2, Game.Enemies.Length);
    }

    [Fact]
    public void PerspectiveFlipsOnlyOffTheEntryPortal()
    {
        Game.Level();
        // Flipping is refused while the player stands on the entry portal, so the player first
        // walks off it.
        Assert.Contains("Cant flip perspective.", Game.Play("press Perspective", "tick 1"));
        Assert.False(FlipManager.flipped);
        Game.Play("press Movement -1 0", "tick 30", "release Movement", "tick 2", "press Perspective", "tick 10");
        Assert.True(FlipManager.flipped);
        Assert.Equal(1, Game.Player.position.z, 2);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 0), Game.Find<MapGenerator>().transform.rotation) < 1);
        EnemyControllerBase enemy = Game.Enemies[0];
        enemy.HitPlayer(); // in the side view an enemy shoots from its second spawner
        GameObject shot = Engine.Objects.Last(g => g.GetComponent<EnemyProjectile>() != null);
        Assert.True(Vector3.Distance(enemy.transform.Find("Spawner_2").position, shot.transform.position) < 1e-3f);
        Game.Play("press Perspective", "tick 10");
        Assert.False(FlipManager.flipped);
        Assert.Equal(-5, Game.Player.position.y, 2);
        Assert.True(Quaternion.Angle(Quaternion.identity, Game.Find<MapGenerator>().transform.rotation) < 1);
    }

    [Fact]
    public void MovingJumpingAndLevitating()
    {
        Game.Level();
        // With the enemies gone, only the player's own input moves the player while heights are
        // measured.
        foreach (EnemyControllerBase enemy in Game.Enemies) Object.Destroy(enemy.gameObject);
        float x = Game.Player.position.x;
        Game.Play("press Movement -1 0", "tick 30", "release Movement");
        Assert.True(Game.Player.position.x < x - 1);
        // The 150 ticks after the flip let the player land before the ground height is read.
        Game.Play("tick 2", "press Perspective", "tick 150");
        float ground = Game.Player.position.y;
        Game.Play("press Jump", "tick 10");
        Assert.True(Game.Player.position.y > ground + 0.5f);
        Game.Play("tick 60");
        Assert.Equal(ground, Game.Player.position.y, 1);
        Game.Play("press Levitate", "tick 30");
        Assert.True(Game.Player.position.y > ground + 1);
        Game.Play("release Levitate", "tick 100");
        Assert.Equal(ground, Game.Player.position.y, 1);
    }

    [Fact]
    public void WeaponPickedUpShotAndDropped()
    {
        Game.Tavern();
        Assert.Contains("weapon Staff_1", Game.Play("press Movement 0 1", "tick 70", "release Movement", "show"));
        Game.Play("press Attack");
        Assert.NotNull(Game.Find<Projectile>());
        Game.Play("tick 200");
        Assert.Null(Game.Find<Projectile>());
        Assert.Contains("weapon none", Game.Play("press Drop", "show"));
        // With no weapon held, Attack spawns no projectile.
        Game.Play("press Attack");
        Assert.Null(Game.Find<Projectile>());
    }

    [Fact]
    public void BarrelDropsAWeapon()
    {
        Game.Level();
        GameObject barrel = Game.Tagged("Barrel");
        Game.Player.position = barrel.transform.position;
        Game.Play("tick 2");
        Assert.True(Game.Find<PlayerInteraction>().transform.Find("Staff_1") != null);
        // Standing at the barrel turns on the interact prompt.
        Assert.True(Engine.Objects.Single(g => g.name == "Interact").activeSelf);
        string shown = Game.Play("press Interact", "tick 2", "show");
        // Unity's == reports a destroyed object as null, so this checks that the barrel was
        // destroyed.
        Assert.True(barrel == null);
        Assert.Matches("weapon Staff_[123]", shown);
    }

    [Fact]
    public void EnemyHuntsAndShootsThePlayerAndIsKilledForPoints()
    {
        string log = Game.Level();
        EnemyControllerBase[] enemies = Game.Enemies;
        float far = enemies.Max(e => Vector3.Distance(e.transform.position, Game.Player.position));
        log += Game.Play("tick 100");
        Assert.True(enemies.Max(e => Vector3.Distance(e.transform.position, Game.Player.position)) < far - 1);
        Assert.Contains("From: Goblin.", log);

        Game.Player.position = Game.Tagged("Barrel").transform.position;
        // The player takes the barrel's weapon and aims with the mouse before firing.
        Game.Play("tick 2", "press Interact", "tick 2", "press MousePosition 960 540", "tick 10");
        Vector3 aim = Game.Find<PlayerController>().GetLookDirection(Game.Player.position);
        // The enemy is placed 2.5 units along the aim, so the three shots fired 30 ticks apart hit
        // it.
        enemies[0].transform.position = Game.Player.position + 2.5f * aim;
        log = Game.Play("press Attack", "tick 30", "press Attack", "tick 30", "press Attack", "tick 30");
        Assert.Contains("Enemy killed", log);
        Assert.True(enemies[0] == null);
        // The level starts with 0 points, so one kill is worth 10.
        Assert.Equal(10, DataManager.Instance.PlayerData.points);
    }

    [Fact]
    public void EachKindOfHitUpToGameOver()
    {
        Game.Level();
        Game.Player.position = Game.Tagged("EnemyWeapon").transform.position;
        Assert.Contains("From: Spikes.", Game.Play("tick 2"));
        Game.Player.position = Game.Tagged("DropSplash").transform.position;
        // The pattern needs two separate DropSplash hits within 3 ticks.
        Assert.Matches("(From: DropSplash.(.|\n)*){2}", Game.Play("tick 3"));
        Game.Player.position = Game.Tagged("DamageProjectile").transform.position + new Vector3(1.5f, 0, 0);
        Assert.Contains("From: Boulder(Clone).", Game.Play("tick 10"));
        Assert.Null(Game.Tagged("DamageProjectile"));

        // The leave portal generates the next level, here level 5, which has the boss.
        LevelManager.levelNumber = 4;
        Game.Player.position = Game.Tagged("LeavePortal").transform.position;
        Game.Play("tick 5");
        Game.Player.position = Game.Tagged("Boss").transform.position + new Vector3(1.2f, 0, 0);
        string log = Game.Play("tick 200", "show");
        Assert.Contains("From: Cave Troll.", log);
        Assert.Contains("hitted with boss weapon", log);
        Assert.Contains("From: BossAoe.", log);
        Assert.Contains("Game over.", log);
        Assert.Contains("panel GameOver", log);
        // Game over stops time.
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseAndGameOverButtons()
    {
        Game.Level();
        Assert.Contains("panel Pause", Game.Play("press Pause", "show"));
        Assert.Equal(0, Time.timeScale);
        Assert.DoesNotContain("panel Pause", Game.Play("press Pause", "show"));
        Assert.Equal(1, Time.timeScale);
        // Once the game is over, Pause no longer opens its panel.
        string over = Game.Play("click PauseMenu KillSelf", "press Pause", "show");
        Assert.Contains("panel GameOver", over);
        Assert.DoesNotContain("panel Pause", over);
        Assert.Contains("scene: Tavern", Game.Play("click GameOverManager ToCamp", "show"));
        Assert.False(GameOverManager.gameOver);
        // Going back to camp clears the game-over flag and restarts time.
        Assert.Equal(1, Time.timeScale);
        Game.Play("tick 1", "click PauseMenu KillSelf");
        Assert.False(Program.Run("click GameOverManager QuitGame"));
        Assert.Contains("scene: MainMenu", Game.Play("click GameOverManager ToMainMenu", "show"));
    }

    [Fact]
    public void EditorPreviewsOfTheMeshAndTheTexture()
    {
        Game.Level();
        MapGenerator generator = Game.Find<MapGenerator>();
        Transform walls = generator.transform.Find("Mesh");
        Mesh level = walls.GetComponent<MeshFilter>().sharedMesh;
        Game.Play("click MapGenerator DrawInEditor");
        Mesh preview = walls.GetComponent<MeshFilter>().sharedMesh;
        // The preview builds a new mesh and gives it to the collider as well.
        Assert.NotSame(level, preview);
        Assert.NotEmpty(preview.triangles);
        Assert.Same(preview, walls.GetComponent<MeshCollider>().sharedMesh);

        // Mode 0 draws the texture preview instead of the mesh.
        typeof(MapGenerator).GetField("mode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(generator, 0);
        Game.Play("click MapGenerator DrawInEditor");
        Transform view = generator.transform.Find("Texture");
        Texture2D texture = view.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
        Assert.Equal(50, texture.width);
        Assert.Equal(new Vector3(50, 1, 50), view.localScale);
        Assert.Equal(Color.black, texture.GetPixel(0, 0));
        Assert.Contains(Enumerable.Range(0, 50), x => texture.GetPixel(x, 25).r > 0);
    }
}
