/*
 * Each test puts one small component on a new GameObject, or loads a level, runs the engine for a
 * short time with Wait and then checks the effect it should leave. That effect is a turned
 * transform, an animation that is playing, the last sound WJSound2D recorded, a sorting order, a
 * Spine attachment or an analytics line captured in Output. Body, Pointer, LoadLevel and Plug come
 * from LevelPlayTest.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

/// <summary>The small components on their own objects.</summary>
public class ComponentTests : LevelPlayTest
{
    [Fact]
    public void AutoRotate_TurnsByItsSpeedEachSecond()
    {
        var go = new GameObject("Spinner");
        // 90 degrees a second about z for one second turns transform.right from (1, 0) to (0, 1);
        // the checks round to one decimal place, so a little drift from frame steps still passes.
        go.AddComponent<AutoRotate>().speed = new Vector3(0f, 0f, 90f);
        Wait(1f);
        Assert.Equal(0f, go.transform.right.x, 1);
        Assert.Equal(1f, go.transform.right.y, 1);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ButtonClickAnimation_PlaysOnlyOnAnInteractableButton(bool interactable)
    {
        var go = new GameObject("Button");
        go.AddComponent<Button>().interactable = interactable;
        var anim = go.AddComponent<Animation>();
        var click = go.AddComponent<ButtonClickAnimation>();
        Wait(0.02f);
        click.OnPointerClick(Pointer());
        // The click animation is expected to play exactly when the button is interactable, and not
        // otherwise.
        Assert.Equal(interactable, anim.IsPlaying("UIBtn_Click_ScaleBounce"));
    }

    [Fact]
    public void ButtonOnOff_ClickFlipsPlaysAndReportsAndAnEventCanClickIt()
    {
        var go = new GameObject("OnOff");
        var onOff = go.AddComponent<ButtonOnOff>();
        onOff.m_Animation = go.AddComponent<Animation>();
        // told stays null until OnChangeState runs, and Assert.True on a null bool? fails, so the
        // check also proves the callback ran.
        bool? told = null;
        onOff.OnChangeState = on => told = on;
        onOff.ButtonEvent_Click();
        Assert.True(onOff.IsOn);
        Assert.True(onOff.m_Animation.IsPlaying("UIButton_OnOff_On"));
        Assert.True(told);
        // SetDefaultState(false) turns the state off and stops the "On" animation.
        onOff.SetDefaultState(false);
        Assert.False(onOff.IsOn);
        Assert.False(onOff.m_Animation.IsPlaying("UIButton_OnOff_On"));
        var invoke = go.AddComponent<AnimationEventInvoke>();
        invoke.Target = onOff;
        // DoEvent does not click at once: IsOn is still false right after it and becomes true only
        // after 0.02 s of engine time.
        invoke.DoEvent("ButtonEvent_Click");
        Assert.False(onOff.IsOn);
        Wait(0.02f);
        Assert.True(onOff.IsOn);
    }

    [Theory]
    [InlineData(3f, true)]
    [InlineData(0.5f, false)]
    public void PlaySoundCollision_SoundsOnlyWhenItsBodyHitsFast(float speed, bool sounds)
    {
        var go = Body("Untagged", 0f);
        // The key carries the speed so the check cannot match a sound left by the other case;
        // WJSound2D records it with the "Common:" prefix.
        go.AddComponent<PlaySoundCollision>().SoundKey = "hit" + speed;
        go.GetComponent<Rigidbody2D>().velocity = Vector2.right * speed;
        Body("Untagged", 0.6f);
        // At speed 3 the moving body is expected to hit the second body within half a second and
        // sound; at 0.5 the test expects no sound.
        Wait(0.5f);
        Assert.Equal(sounds, WJSound2D.LastEffect == "Common:hit" + speed);
    }

    [Fact]
    public void PlaySoundSource_FollowsTheSoundSetting()
    {
        WJSound2D.MuteSoundEffect = true;
        // With sound effects muted, a new PlaySoundSource's AudioSource is expected to start
        // muted.
        Assert.True(new GameObject("Sound").AddComponent<PlaySoundSource>().GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void PlugSetSortOrder_SetsTheSortingGroupByMessage()
    {
        var go = new GameObject("Pin");
        var group = go.AddComponent<SortingGroup>();
        go.AddComponent<PlugSetSortOrder>();
        Wait(0.02f);
        // SendMessage passes the int 7 to the component's SetSortOrder, which should set the
        // SortingGroup's order.
        go.SendMessage("SetSortOrder", 7);
        Assert.Equal(7, group.sortingOrder);
    }

    [Fact]
    public void PlayerTimelineAttach_ShowsTheMask()
    {
        var go = new GameObject("TimelineHero");
        go.AddComponent<SpineAttachmentChange>();
        go.AddComponent<PlayerTimelineAttach>();
        Wait(0.02f);
        // The Spine stub makes an empty slot for any name, so only an attachment that was set
        // gives a Name here; with none, the lookup throws instead of failing the assert.
        Assert.Equal("mask", go.GetComponent<SkeletonAnimator>().skeleton.FindSlot("mask").Attachment.Name);
    }

    [Fact]
    public void LevelGuidMT_TracksTheFirstPinMoveOncePerInstall()
    {
        LoadLevel();
        new GameObject("Guide").AddComponent<LevelGuidMT>().transform.SetParent(Plug.transform);
        Wait(0.1f);
        Plug.OnPointerClick(Pointer());
        new GameObject("Guide2").AddComponent<LevelGuidMT>().transform.SetParent(Plug.transform);
        Wait(0.1f);
        string output = Output.ToString();
        Assert.Contains("[mt] newGuide 0", output);
        Assert.Contains("[mt] newGuide 1", output);
        // The two Contains checks show both lines were printed, so IndexOf equal to LastIndexOf
        // means "newGuide 0" was printed exactly once.
        Assert.Equal(output.IndexOf("[mt] newGuide 0"), output.LastIndexOf("[mt] newGuide 0"));
    }
}
