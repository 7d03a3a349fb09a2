/*
 * Tests for ProfileController check three things. Values set on Player and stored with Save must
 * be read back by a new controller. ResetSave must clear both the stored profile and controllers
 * already holding one. Items.OnUpdate must fire on every set.
 */
using System.Collections.Generic;
using Profile;
using UnityEngine;
using Xunit;

public sealed class ProfileTests : EngineTest
{
    [Fact]
    public void A_new_load_reads_back_the_saved_profile()
    {
        var profile = ScriptableObject.CreateInstance<ProfileController>();
        profile.Player["gold"] = 7;
        profile.Player.Items["win"] = 1;
        profile.Player.Map = "Level2";
        profile.Player.SetPlayerSquad(new Dictionary<int, SquadData> { [0] = new SquadData("archers", 2) });
        profile.Player.SetEnemySquad(new Dictionary<int, SquadData> { [3] = new SquadData("horsemen", 1) });
        profile.Save();

        // A fresh controller that never called Save must already hold what the first one saved.
        var loaded = ScriptableObject.CreateInstance<ProfileController>().Player;

        // gold was set through Player's indexer and is read through Items, and win goes the other
        // way round, so both routes must reach the same values.
        Assert.Equal(7, loaded.Items["gold"]);
        Assert.Equal(1, loaded["win"]);
        Assert.Equal("Level2", loaded.Map);
        Assert.Equal(("archers", 2), (loaded.PlayerSquad[0].id, loaded.PlayerSquad[0].level));
        Assert.Equal(("horsemen", 1), (loaded.EnemySquad[3].id, loaded.EnemySquad[3].level));
    }

    [Fact]
    public void ResetSave_drops_the_file_and_the_profile_in_memory()
    {
        var profile = ScriptableObject.CreateInstance<ProfileController>();
        profile.Player["gold"] = 7;
        profile.Player.Map = "Level2";
        profile.Player.SetEnemySquad(new Dictionary<int, SquadData> { [3] = new SquadData("horsemen", 1) });
        profile.Save();
        var loaded = ScriptableObject.CreateInstance<ProfileController>();
        Assert.Equal(7, loaded.Player["gold"]);

        ProfileController.ResetSave();

        // All three controllers, including the two created before the reset, must read 0 for gold
        // and null for Map and EnemySquad.
        foreach (var player in new[] { profile.Player, loaded.Player, ScriptableObject.CreateInstance<ProfileController>().Player })
        {
            Assert.Equal(0, player["gold"]);
            Assert.Null(player.Map);
            Assert.Null(player.EnemySquad);
        }
    }

    [Fact]
    public void OnUpdate_reports_every_set()
    {
        var player = ScriptableObject.CreateInstance<ProfileController>().Player;
        var updates = new List<(string, int)>();
        player.Items.OnUpdate += (id, value) => updates.Add((id, value));

        player["gold"] += 3;
        player.Items["gold"] += 2;
        player["win"] = 0;

        // += reads and then sets, so gold reports 3 and then 3 + 2 = 5. Setting win to 0, the
        // value it already read, still reports.
        Assert.Equal(new[] { ("gold", 3), ("gold", 5), ("win", 0) }, updates);
    }
}
