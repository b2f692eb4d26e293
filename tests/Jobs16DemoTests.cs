/*
 * Plays the demo scenes one per test: each is launched by name, given a tenth of a second to boot,
 * and then driven by console commands such as taps, holds, keys and button handlers. Each test
 * finds the scene's live components with Live and reads private fields with Get. It then checks
 * the screen's text list, component state or transforms after advancing the engine clock with
 * Boot.Run. The run lengths are chosen to fall before or after each scene's own delays, and most
 * tests end by checking that no exception was logged.
 */
using System;
using System.Linq;
using GameHost;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using VFX_Explosion_Pack;
using Xunit;

// J59, the first commit's test scenes and demos, each started as the host starts it (`--scene NAME`: its scene builder and loop,
// the server stand-in in-process, a fresh save folder) and driven by typed input (taps, keys, the scene's button wiring).
public class Jobs16DemoTests : GameTest
{
    public Jobs16DemoTests() : base(false) { }

    /// <summary>
    /// Launches the scene by name and advances the clock 0.1 s so its startup has run before
    /// anything is looked up; every later time in a test counts from here, so WpTest's 2.5 s check
    /// lands at 2.6 s after launch.
    /// </summary>
    void Start(string scene)
    {
        Launch(scene);
        Boot.Run(0.1f);
    }

    /// <summary>
    /// Returns the first component of type T that EngineLoop.FindAll reports, or null when there is
    /// none (FirstOrDefault); the AnimHelper test relies on that null to see its object removed.
    /// </summary>
    static T Live<T>() where T : Component
    {
        return (T)EngineLoop.FindAll(typeof(T), true).FirstOrDefault();
    }

    /// <summary>
    /// Reads each direct child's own activeSelf flag in child order, so the arrays compared below
    /// line up with the scene's children by index.
    /// </summary>
    static bool[] Active(Transform parent)
    {
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void J59_ColorTest_SlidersTintThePreviewAndCloseBringsBackTheScreens()
    {
        Start("ColorTest");
        // The colour panel's title is absent before OpenColor, so the later Contains proves the
        // command opened it.
        Assert.DoesNotContain("txtT", Screen());
        Commands.Run("ColorTestMgr.OpenColor");
        // Half a second lets the panel build and load the preview before it is read.
        Boot.Run(0.5f);
        ColorTestMgr mgr = Live<ColorTestMgr>();
        SkeletonGraphic preview = Live<SkeletonGraphic>();
        Assert.Contains("ColorTestMgr/goCanvasUI/txtT: Color Test", Screen());
        Assert.Contains("ColorTestMgr/goCanvasUI/txtHairR: 165", Screen());
        // The battle canvas is off while the panel is open; CloseColor is expected to turn it back
        // on along with the main canvas.
        Assert.False(Get<Canvas>(mgr, "canvasBattle").enabled);
        Assert.Equal(150f / 255f, preview.Skeleton.FindSlot("hair_0").G, 4);    // the base hair colour
        Assert.NotNull(preview.OverrideTexture);                                    // cloth 1, loaded

        Get<Slider>(mgr, "sldEyeR").value = 0.5f;      // a drag of the eye's red slider
        // 0.5 × 255 = 127.5, which the label shows rounded as 128, while the eye slot takes the
        // raw 0.5.
        Assert.Contains("ColorTestMgr/goCanvasUI/txtEyeR: 128", Screen());
        Assert.Equal(0.5f, preview.Skeleton.FindSlot("eye3").R);

        Commands.Run("ColorTestMgr.CloseColor");
        Assert.DoesNotContain("txtT", Screen());
        Assert.True(Get<Canvas>(mgr, "canvasBattle").enabled && Get<Canvas>(mgr, "canvasMain").enabled);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void ColorTest_ReopenDropsUnappliedChangesAndResetGoesBackToTheApplied()
    {
        Start("ColorTest");
        Commands.Run("ColorTestMgr.OpenColor");
        Boot.Run(0.5f);
        ColorTestMgr mgr = Live<ColorTestMgr>();
        Slider r = Get<Slider>(mgr, "sldHair2R");
        // Moves hair-2 red to zero without applying it; closing and reopening must discard that,
        // so the label is back at 255 and the slot's red at 1.
        r.value = 0f;
        Commands.Run("ColorTestMgr.CloseColor");
        Commands.Run("ColorTestMgr.OpenColor");
        Assert.Contains("ColorTestMgr/goCanvasUI/txtHair2R: 255", Screen());
        Assert.Equal(1f, Live<SkeletonGraphic>().Skeleton.FindSlot("hair_h").R);

        // Applying 0 makes it the kept value; the later 0.2 is never applied, so ResetColor
        // returns the label to 0 and a reopen still shows 0.
        r.value = 0f;
        Commands.Run("ColorTestMgr.ApplyColor");
        r.value = 0.2f;
        Commands.Run("ColorTestMgr.ResetColor");
        Assert.Contains("ColorTestMgr/goCanvasUI/txtHair2R: 0", Screen());
        Commands.Run("ColorTestMgr.CloseColor");
        Commands.Run("ColorTestMgr.OpenColor");
        Assert.Contains("ColorTestMgr/goCanvasUI/txtHair2R: 0", Screen());
    }

    [Fact]
    public void J59_SpineTest_ButtonsCycleHairEyeAndOutfits()
    {
        Start("SpineTest");
        SpineTestMgr mgr = Live<SpineTestMgr>();
        Skeleton one = Get<SkeletonAnimation>(mgr, "skanimTest1").skeleton, two = Get<SkeletonAnimation>(mgr, "skanimTest2").skeleton;
        Assert.Equal(Color.gray.r, one.FindSlot("hair_0").R);     // greyed at start
        Commands.Run("SpineTestMgr.BtnHair1");
        Assert.Equal(1f, one.FindSlot("hair_0").G);                // entry 1 (green) first, on both characters
        Assert.Equal(1f, two.FindSlot("hair_nn").G);
        // Two more presses after entry 1 land back on entry 0, so the hair cycle this test expects
        // holds three entries.
        Commands.Run("SpineTestMgr.BtnHair1");
        Commands.Run("SpineTestMgr.BtnHair1");
        Assert.Equal(1f, one.FindSlot("hair_a").R);                // wrapped to entry 0 (red)
        Assert.Equal(0f, one.FindSlot("hair_a").G);
        // BtnHair2 and BtnEye are each pressed once, and each advances its own cycle independently
        // of the hair-1 presses above.
        Commands.Run("SpineTestMgr.BtnHair2");
        Commands.Run("SpineTestMgr.BtnEye");
        Assert.Equal(0f, two.FindSlot("hair_gra").R);              // cyan
        Assert.Equal(1f, one.FindSlot("eye").B);                   // white
        Assert.Equal(1f, two.FindSlot("eye1").G);

        // Each outfit texture is read from the renderer's MaterialPropertyBlock under _MainTex,
        // not from its material.
        Commands.Run("SpineTestMgr.BtnCostume");
        Commands.Run("SpineTestMgr.BtnCostume");
        MaterialPropertyBlock b1 = new MaterialPropertyBlock(), b2 = new MaterialPropertyBlock();
        Get<MeshRenderer>(mgr, "rendTest1").GetPropertyBlock(b1);
        Get<MeshRenderer>(mgr, "rendTest2").GetPropertyBlock(b2);
        Assert.Equal("outfit1a", b1.GetTexture("_MainTex").name);   // 2 outfits: wrapped
        Assert.Equal("outfit2c", b2.GetTexture("_MainTex").name);   // 3 outfits: the third
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J59_WpTestAndWpTest2_SwapTheWeaponAfterThreeSeconds()
    {
        Start("WpTest");
        WpTest wp = Live<WpTest>();
        Skeleton sk = wp.skAnim.Skeleton;
        // Start already ran 0.1 s, so this checks at 2.6 s, before the three-second swap, and the
        // next run checks at 3.6 s, after it; Skin may still be null here, hence the ?. operator.
        Boot.Run(2.5f);
        Assert.NotEqual("repackskin", sk.Skin?.Name);
        Boot.Run(1f);
        Assert.Equal("repackskin", sk.Skin.Name);
        int gun = sk.Data.FindSlot("gun").Index;     // the skin worn holds the weapon remapped onto sprWeapon, not the base skin's gun
        // Same and NotSame compare object identity: the worn attachment must be the very object
        // held in skinCustom.
        Assert.Same(Get<Skin>(wp, "skinCustom").GetAttachment(gun, "gun"), sk.Skin.GetAttachment(gun, "gun"));
        Assert.NotSame(sk.Data.FindSkin("base").GetAttachment(gun, "gun"), sk.Skin.GetAttachment(gun, "gun"));

        // WpTest2 is launched within the same test, and Live then finds its component; 4 s clears
        // the three-second delay with margin.
        Start("WpTest2");
        Boot.Run(4f);
        WpTest2 wp2 = Live<WpTest2>();
        Assert.Equal("customskin", wp2.skAnim.Skeleton.Skin.Name);
        Assert.Equal("customskin", wp2.skGraphic.Skeleton.Skin.Name);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J59_ZTest_StartLoadsEveryAssetGroup()
    {
        Set(typeof(AddressableMgr), "bInit", false);     // as in a new process
        // A pending-load count above zero and a null goodsIcons mean the asserts pass only if the
        // launch itself runs every load to completion and refills the icons.
        typeof(AddressableMgr).GetProperty("I_LoadingCnt").SetValue(null, 24);
        AddressableMgr.goodsIcons = null;
        Start("ZTest");
        Boot.Run(1f);
        // Zero or below counts as done; the message reports any count still pending.
        Assert.True(AddressableMgr.I_LoadingCnt <= 0, "loads pending: " + AddressableMgr.I_LoadingCnt);
        Assert.NotNull(AddressableMgr.goodsIcons);
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J59_ExplosionSwitches_KeysAndTapsChooseOneExplosionAndShakeTheCamera()
    {
        Start("ExplosionSwitch");
        ExplosionSwitch sw = Live<ExplosionSwitch>();
        Assert.Equal(new[] { true, false, false }, Active(sw.transform));
        // Each key press gets one engine step (Boot.Step) so the scene's update reads it before
        // the children are checked.
        Commands.Run("key E");
        Boot.Run(Boot.Step);
        Assert.Equal(new[] { false, true, false }, Active(sw.transform));
        // The switch also shakes the camera: it is off zero one step after the key and must settle
        // back to zero within half a second.
        Assert.NotEqual(Vector3.zero, sw.cameraShake.transform.localPosition);
        Boot.Run(0.5f);
        Assert.Equal(Vector3.zero, sw.cameraShake.transform.localPosition);
        Commands.Run("key Q");
        Boot.Run(Boot.Step);
        Commands.Run("key Q");
        Boot.Run(Boot.Step);
        Assert.Equal(new[] { false, false, true }, Active(sw.transform));   // 1, 0, then wrapped to the last

        Start("ExplosionSwitchAndroid");
        ExplosionSwitchAndroid android = Live<ExplosionSwitchAndroid>();
        // Three taps, each followed by 0.1 s so the scene handles one before the next arrives.
        for (int i = 0; i < 3; i++)
        {
            Commands.Run("tap 500 800");
            Boot.Run(0.1f);
        }
        Assert.Equal(0, android.selectedExplosion);                         // 1, 2, then wrapped to the first
        Assert.Equal(new[] { true, false, false }, Active(android.transform));
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J59_AnimHelper_ReseedsPlaysAndRemovesTheExplosion()
    {
        Start("AnimHelper");
        AnimHelper helper = Live<AnimHelper>();
        uint seed = helper.reseed_particles[0].randomSeed;
        Assert.NotEqual(0u, seed);      // seeded on Awake (a new system's seed is 0), both with the same seed
        Assert.Equal(seed, helper.reseed_particles[1].randomSeed);
        Assert.True(helper.reseed_particles.All(p => p.isPlaying));
        // With the launch's 0.1 s, the helper must still exist at 3.6 s and be gone by 4.6 s.
        Boot.Run(3.5f);
        Assert.NotNull(Live<AnimHelper>());
        Boot.Run(1f);
        Assert.Null(Live<AnimHelper>());
    }

    [Fact]
    public void J59_ObjectDrag_HoldMovesTheObjectAndReleaseSetsItsDepth()
    {
        Start("ObjectDrag");
        ObjectDrag drag = Live<ObjectDrag>();
        Transform obj = Get<Transform>(drag, "trfDragWrapper");
        Commands.Run("hold 540 960");       // on the object, at the screen's middle
        Boot.Run(0.1f);
        Assert.Equal(-1f, obj.position.z);  // lifted while held
        // The hold moves 200 pixels on each axis (540 to 740, 960 to 1160), and the object is
        // expected to move 200/192 units on each from its start at (-1.5, 16.2).
        Commands.Run("hold 740 1160");
        Boot.Run(0.5f);
        // bDrag is read before release, while the hold is still on.
        Assert.True(Get<bool>(drag, "bDrag"));
        Commands.Run("release");
        Boot.Run(0.1f);
        Assert.Equal(-1.5f + 200f / 192f, obj.position.x, 3);
        Assert.Equal(16.2f + 200f / 192f, obj.position.y, 3);
        // On release the depth follows the height: y = 16.2 + 200/192 ≈ 17.2417, so z = (17.2417 −
        // 16.5) / 100 ≈ 0.0074.
        Assert.Equal((obj.position.y - 16.5f) / 100f, obj.position.z, 4);
    }

    [Fact]
    public void ObjectDrag_APressOffTheObjectMovesNothingAndTheDragStopsAtThePlayAreasEdge()
    {
        Start("ObjectDrag");
        Transform obj = Get<Transform>(Live<ObjectDrag>(), "trfDragWrapper");
        // A tap at (100, 100) misses the object, so it must stay at its start position with z at
        // 0.
        Commands.Run("tap 100 100");
        Boot.Run(0.1f);
        Assert.Equal(new Vector3(-1.5f, 16.2f, 0f), obj.position);
        Commands.Run("hold 540 960");
        Boot.Run(0.1f);
        // At the rate the other drag test expects, this hold would move the object by −840/192 =
        // −4.375 and 960/192 = 5, to (−5.875, 21.2); the asserts expect it stopped at the edge,
        // (−5.1, 18.2).
        Commands.Run("hold -300 1920");
        Boot.Run(0.1f);
        Commands.Run("release");
        Boot.Run(0.1f);
        Assert.Equal(-5.1f, obj.position.x, 4);
        Assert.Equal(18.2f, obj.position.y, 4);
    }

    [Fact]
    public void J59_BtnRoll_IconFollowsTheAutoMode()
    {
        Start("btnRoll");
        Image icon = Get<Image>(Live<btnRoll>(), "btnAuto");
        // OnOffAutoTemp sets the auto mode in BattleMgr; one step lets btnRoll's icon follow it,
        // checked by sprite name.
        Commands.Run("BattleMgr.OnOffAutoTemp false");
        Boot.Run(Boot.Step);
        Assert.Equal("nonAuto", icon.sprite.name);
        Commands.Run("BattleMgr.OnOffAutoTemp true");
        Boot.Run(Boot.Step);
        Assert.Equal("auto", icon.sprite.name);
    }

    [Fact]
    public void J59_Quit_EscapeStopsTheGame()
    {
        Start("Quit");
        // Half a second with no input must not request quit, so only the Escape key below can set
        // QuitRequested.
        Boot.Run(0.5f);
        Assert.False(EngineLoop.QuitRequested);
        Commands.Run("key Escape");
        Boot.Run(Boot.Step);
        Assert.True(EngineLoop.QuitRequested);
    }
}
