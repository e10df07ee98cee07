/*
 * Checks the rules of play inside the second level by placing bodies, prefabs and fluid creators
 * around the hero, then reading the hero's Animator parameters, which objects survive, and each
 * game-over result. Level loads the level and records every OnGameOver value in m_Overs, so a test
 * can assert whether, how and how often the level ended. Treasures, Enemy, Prefab and Creator
 * build the placed objects. The hero walks toward positive x, so objects at small positive x lie
 * on its way.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hero's, fluids' and mines' rules, in the built level with the game's prefabs and bodies placed on the way.</summary>
public class LevelRuleTests : LevelPlayTest
{
    /// <summary>
    /// One entry per OnGameOver call, true for a win; xUnit makes a fresh test instance, and so a
    /// fresh list, for each test.
    /// </summary>
    private readonly List<bool> m_Overs = new List<bool>();

    private GameManager Level()
    {
        var gm = LoadLevel();
        // Subscribed straight after the one-frame load, before the level's objects start, so no
        // result is missed.
        gm.OnGameOver += win => m_Overs.Add(win);
        return gm;
    }

    /// <summary>
    /// The root stays inactive while count small bodies, step apart along x from (x, y), are
    /// parented under it. Only then does it get TreasureCreator and become active, so the creator
    /// first runs once all its children exist. With count 15, x 6 and step 0.05, the pieces span x
    /// 6 to 6.7.
    /// </summary>
    private static GameObject Treasures(int count, float x, float y, float step)
    {
        var root = new GameObject("Treasure");
        root.SetActive(false);
        for (int i = 0; i < count; i++)
            Body("Untagged", x + i * step, y, false, 0.3f).transform.SetParent(root.transform);
        root.AddComponent<TreasureCreator>();
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// A plain body tagged Enemy, moved to the Character layer, with EnemyCommonUnit added.
    /// </summary>
    private static GameObject Enemy(float x, float y = 0f)
    {
        var enemy = Body("Enemy", x, y);
        enemy.layer = LayerMask.NameToLayer("Character");
        enemy.AddComponent<EnemyCommonUnit>();
        return enemy;
    }

    /// <summary>
    /// Instantiates a Resources prefab by path and places it; Resources.Load returns null for a
    /// wrong path, and Instantiate then throws.
    /// </summary>
    private static GameObject Prefab(string path, float x, float y)
    {
        var go = Object.Instantiate(Resources.Load<GameObject>(path));
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Fields are set in the same call as AddComponent, so they are in place before the creator's
    /// Start runs. Each spawned unit lives for 1 s.
    /// </summary>
    private static FluidCreator Creator(FluidUnit.State state, int count, float x, float y, float range = 0.5f)
    {
        var creator = new GameObject("Creator").AddComponent<FluidCreator>();
        creator.transform.position = new Vector3(x, y, 0f);
        creator.m_FluidState = state;
        creator.m_SpawnNum = count;
        creator.m_SpawnRange = range;
        creator.m_FluidLifeTime = 1f;
        return creator;
    }

    [Fact]
    public void HeroWalksTakesTheTargetAndWinsInTheWinPose()
    {
        Level();
        Wait(0.5f);
        Assert.True(Hero.transform.position.x > 0.5f);
        // moveSpeed is 1 while the hero walks; the stage test expects 0 once it stops.
        Assert.Equal(1f, HeroAnim.GetFloat("moveSpeed"));
        Plug.OnPointerClick(Pointer());
        Wait(1.2f);
        // After the tap the target is gone, a baodian(Clone) object exists, and exactly one win
        // has been reported.
        Assert.Null(GameObject.FindGameObjectWithTag("LevelTarget"));
        Assert.NotNull(GameObject.Find("baodian(Clone)"));
        Assert.True(HeroAnim.GetBool("victory"));
        Assert.Equal(new[] { true }, m_Overs);
    }

    [Fact]
    public void HeroTurnsRoundAfterASecondStuck()
    {
        Level();
        Wait(0.1f);
        Hero.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static; // held in place: no push-back here
        var skeleton = Hero.GetComponentInChildren<Spine.Unity.SkeletonAnimator>().skeleton;
        // After about a second held in place the skeleton has flipped, and 0.3 s later it has
        // flipped back.
        Wait(0.9f);
        Assert.True(skeleton.FlipX);
        Wait(0.3f);
        Assert.False(skeleton.FlipX);
    }

    [Theory]
    [InlineData("Hot", true, PlayerController.EFinishType.Fire)]
    [InlineData("ObjectItem/Lava", false, PlayerController.EFinishType.Fire)]
    [InlineData("ObjectItem/Gas", true, PlayerController.EFinishType.Gas)]
    [InlineData("Electric", true, PlayerController.EFinishType.Elect)]
    [InlineData("DeadObject", true, PlayerController.EFinishType.Stone)]
    [InlineData("DeadObject", false, PlayerController.EFinishType.Stone)]
    public void HazardKillsTheHeroAndTheLossFollowsTwoSecondsLater(string hazard, bool trigger, PlayerController.EFinishType death)
    {
        Level();
        if (hazard.Contains("/"))
            Prefab(hazard, 1f, 0f);
        else
            Body(hazard, 1f, 0f, trigger);
        Wait(0.5f);
        // finishType is set within 0.5 s. No loss is reported at 1.7 s, but one is by 2.7 s.
        Assert.Equal((float)death, HeroAnim.GetFloat("finishType"));
        Wait(1.2f);
        Assert.Empty(m_Overs);
        Wait(1f);
        Assert.Equal(new[] { false }, m_Overs);
    }

    [Theory]
    [InlineData(-5f, true)]
    [InlineData(-2.5f, false)] // hits hard enough, but falls too slowly
    public void FallingObjectKillsOnlyWhenItFallsFast(float speed, bool kills)
    {
        Level();
        var stone = Body("DeadObjectSpeed", 0.5f, 1.5f);
        stone.AddComponent<VelocityRecorder>();
        stone.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, speed);
        Wait(0.6f);
        Assert.NotNull(GameObject.Find("shouji(Clone)"));
        Assert.Equal(kills ? (float)PlayerController.EFinishType.Stone : 0f, HeroAnim.GetFloat("finishType"));
    }

    [Fact]
    public void MaskPickedOnTheWayKeepsGasOff()
    {
        Level();
        // The mask, an AttachItem body named Mask, lies at x 1, before the gas at x 2. It is
        // picked up and sets MaskOn, and 3.2 s in there is still no death and no game over.
        var mask = Body("AttachItem", 1f);
        mask.name = "Mask";
        Prefab("ObjectItem/Gas", 2f, 0f);
        Wait(1.2f);
        Assert.True(mask == null);
        Assert.True(HeroAnim.GetBool("MaskOn"));
        Wait(2f);
        Assert.Equal(0f, HeroAnim.GetFloat("finishType"));
        Assert.Empty(m_Overs);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EnemyKillsTheHeroUnlessTheHeroHoldsTheSword(bool sword)
    {
        Level();
        // The sword, an AttachItem named LightSword at x 1, is reached before the enemy at x 2.
        // With it, the enemy is destroyed, attack is set and the weapon slot shows lightsword.
        // Without it, the hero gets the Lose finish type.
        if (sword)
            Body("AttachItem", 1f).name = "LightSword";
        var enemy = Enemy(2f);
        Wait(1.2f);
        Assert.Equal(sword, enemy == null);
        Assert.Equal(sword, HeroAnim.GetBool("attack"));
        Assert.Equal(sword ? "lightsword" : null, Hero.GetComponentInChildren<Spine.Unity.SkeletonAnimator>().skeleton.FindSlot("weapon").Attachment?.Name);
        Assert.Equal(sword ? 0f : (float)PlayerController.EFinishType.Lose, HeroAnim.GetFloat("finishType"));
    }

    [Fact]
    public void DeadHeroIsNotKilledAgainByAnEnemyThatReachesIt()
    {
        Level();
        Body("Hot", 1f, 0f, true);
        // The hero dies in the fire first, and the enemy moving left at 2 units/s reaches it
        // later; the finish type must still be Fire.
        Enemy(3f).GetComponent<Rigidbody2D>().velocity = Vector2.left * 2f;
        Wait(2f);
        Assert.Equal((float)PlayerController.EFinishType.Fire, HeroAnim.GetFloat("finishType"));
    }

    [Theory]
    [InlineData(15, 6f, true)]  // taken after the pin counted: the 15th wins
    [InlineData(14, 1f, false)] // taken before: the pin's check finds the hero short
    public void TreasureLevelIsWonOnceFifteenAreCollected(int count, float x, bool won)
    {
        Level();
        var root = Treasures(count, x, 0f, 0.05f);
        Wait(0.1f);
        Plug.OnPointerClick(Pointer());
        Wait(3.5f);
        Assert.Equal(0, root.transform.childCount);
        Assert.Equal(won ? new[] { true } : new bool[0], m_Overs);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(3, true)]
    public void LavaBurnsTreasureAndTheLevelIsLostOnceTooFewAreLeft(int burnt, bool lost)
    {
        Level();
        // Sixteen treasures hang at y 6, one per unit of x from 0 to 15, and a lava prefab drops
        // on each of the first burnt of them. Burning one leaves 15 and the level goes on. Burning
        // three leaves 13, and one loss is reported.
        var root = Treasures(16, 0f, 6f, 1f);
        for (int i = 0; i < burnt; i++)
            Prefab("ObjectItem/Lava", i, 6f);
        Wait(2.5f);
        Assert.Equal(16 - burnt, root.transform.childCount);
        Assert.Equal(lost ? new[] { false } : new bool[0], m_Overs);
    }

    [Fact]
    public void GameOverIsReportedOnceWhenTheHeroDiesAfterTheWin()
    {
        Level();
        Wait(0.1f);
        Plug.OnPointerClick(Pointer());
        Wait(2.5f);
        // The hero is put into fire after the win; the Fire finish type shows, but m_Overs still
        // holds only the single win.
        Body("Hot", Hero.transform.position.x, 0f, true);
        Wait(2.5f);
        Assert.Equal((float)PlayerController.EFinishType.Fire, HeroAnim.GetFloat("finishType"));
        Assert.Equal(new[] { true }, m_Overs);
    }

    [Fact]
    public void ClearedStageShowsTheNextStageAndSendsTheHeroToItsPointAndTargets()
    {
        var gm = Level();
        // A second stage is built inactive: a Point at x -3, a LevelTarget body at x -1 and a copy
        // of the pin. It is appended to m_Stages before the level starts, so the HUD shows two
        // dots.
        var stage = new GameObject("Stage2");
        stage.SetActive(false);
        var point = new GameObject("Point").transform;
        point.SetParent(stage.transform);
        point.position = new Vector3(-3f, 0f, 0f);
        var target = Body("LevelTarget", -1f);
        target.transform.SetParent(stage.transform);
        var pin2 = Object.Instantiate(Plug, stage.transform);
        gm.m_Stages = new[] { gm.m_Stages[0], new GameManager.LevelStage { Root = stage.transform, Point = point } };
        Wait(0.1f);
        Assert.Equal(new[] { true, true, false }, Window<UIGamePlay>(EUIName.GamePlay).LevelPoint.Select(p => p.activeSelf));
        Plug.OnPointerClick(Pointer());
        Wait(2.5f);
        var skeleton = Hero.GetComponentInChildren<Spine.Unity.SkeletonAnimator>().skeleton;
        // By 2.5 s after the tap the first stage is cleared, NowLevelIndex is 1 and the hero is
        // moving to the new point.
        Assert.Equal(1, gm.NowLevelIndex);
        Assert.True(Hero.IsMoveToPoint);
        Assert.False(skeleton.FlipX);
        Wait(4f);
        Assert.True(target == null);
        Assert.False(Hero.IsMoveToPoint);
        Assert.True(skeleton.FlipX); // stopped, facing the way the point faces
        Assert.Equal(0f, HeroAnim.GetFloat("moveSpeed"));
        Assert.Empty(m_Overs); // the stage's pin is left
        pin2.OnPointerClick(Pointer());
        // The copy of the pin has index 1, so the sequence reads "0-1".
        Assert.Equal("0-1", gm.GetPlugSequence());
        Wait(2f);
        Assert.Equal(new[] { true }, m_Overs);
        Assert.True(HeroAnim.GetBool("victory"));
    }

    [Fact]
    public void WaterPouredOnLavaLeavesAStoneWhereTheLavaWas()
    {
        Level();
        var lava = Prefab("ObjectItem/Lava", 0f, 8f);
        // Three water units spawned within 0.1 of the lava's spot replace it with a Stone(Clone)
        // at the same place, and the hero's emoji becomes Happy.
        Creator(FluidUnit.State.Water, 3, 0f, 8f, 0.1f);
        Wait(0.1f);
        Assert.True(lava == null);
        Assert.Equal(new Vector3(0f, 8f, 0f), GameObject.Find("Stone(Clone)").transform.position);
        Assert.Equal((float)PlayerController.EEmojiType.Happy, HeroAnim.GetFloat("emojiType"));
    }

    [Theory]
    [InlineData("ObjectItem/Stone", "yanwu(Clone)")]
    [InlineData("Soap", "Bubble(Clone)")] // soap is laid out in the level: no prefab
    public void WaterEvaporatesOnStoneAndBubblesOnSoap(string surface, string product)
    {
        Level();
        // Forty water units fall onto a stone prefab or a 2-unit Soap body; all of them are gone
        // within 0.1 s, and the named product exists.
        var creator = Creator(FluidUnit.State.Water, 40, 0f, 8f, 0.15f);
        if (surface.Contains("/"))
            Prefab(surface, 0f, 8f);
        else
            Body(surface, 0f, 8f, false, 2f);
        Wait(0.1f);
        Assert.Empty(creator.GetComponentsInChildren<FluidUnit>());
        Assert.NotNull(GameObject.Find(product));
    }

    [Fact]
    public void WaterTakesElectricityAndPassesItToTheHero()
    {
        Level();
        var water = Prefab("ObjectItem/Water", 1.5f, 0.55f);
        // The water prefab sits just under a small Electric trigger. Its Electric child turns on
        // within 0.1 s, and by 0.7 s the hero has the Elect finish type.
        Body("Electric", 1.5f, 0.8f, true, 0.4f);
        Wait(0.1f);
        Assert.True(water.transform.Find("Electric").gameObject.activeSelf);
        Wait(0.6f);
        Assert.Equal((float)PlayerController.EFinishType.Elect, HeroAnim.GetFloat("finishType"));
    }

    [Fact]
    public void MineBlowsUpEnemiesAndTheHeroButNotOtherBodies()
    {
        Level();
        // One mine lies at x 1.2 on the hero's way, and two lie away at y 5 and y -5. The enemy
        // moving left sets off the upper mine. The stone moving left toward the lower one does
        // not, so that mine is still there.
        var mines = new[] { Body("Untagged", 1.2f), Body("Untagged", 5f, 5f), Body("Untagged", 5f, -5f) };
        foreach (var mine in mines)
            mine.AddComponent<MineUnit>();
        var enemy = Enemy(6f, 5f);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.left * 2f;
        Prefab("ObjectItem/Stone", 6f, -5f).GetComponent<Rigidbody2D>().velocity = Vector2.left * 2f;
        Wait(0.8f);
        Assert.Equal((float)PlayerController.EFinishType.Fire, HeroAnim.GetFloat("finishType"));
        Assert.True(enemy == null);
        Assert.True(mines[0] == null && mines[1] == null);
        Assert.False(mines[2] == null);
        Assert.NotNull(GameObject.Find("baozha(Clone)"));
    }

    [Theory]
    [InlineData(FluidUnit.State.Water, 5)]
    [InlineData(FluidUnit.State.Gas, 0)]
    public void FluidCreatorSpawnsItsUnitsAndGasFadesAfterItsLifetime(FluidUnit.State state, int left)
    {
        Level();
        var creator = Creator(state, 5, 0f, 8f);
        Wait(0.1f);
        var units = creator.GetComponentsInChildren<FluidUnit>();
        Assert.Equal(5, units.Length);
        foreach (var unit in units)
        {
            Assert.Equal(state, unit.FluidType);
            Assert.InRange(Vector3.Distance(unit.transform.position, creator.transform.position), 0f, 0.71f);
        }
        Wait(1f);
        Assert.Equal(left, creator.GetComponentsInChildren<FluidUnit>().Length);
    }
}
