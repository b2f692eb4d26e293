// The first commit's test scenes and demos, one scene per script, built in code: `--scene NAME` starts one (names in Register).
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using VFX_Explosion_Pack;

namespace GameHost
{
    public static class DemoScenes
    {
        public static void Register()
        {
            EngineLoop.RegisterScene("ColorTest", ColorTest);
            EngineLoop.RegisterScene("SpineTest", SpineTest);
            EngineLoop.RegisterScene("WpTest", WpTest);
            EngineLoop.RegisterScene("WpTest2", WpTest2);
            EngineLoop.RegisterScene("ZTest", ZTest);
            EngineLoop.RegisterScene("ExplosionSwitch", () => Explosions(Add<ExplosionSwitch>("ExplosionSwitch").cameraShake));
            EngineLoop.RegisterScene("ExplosionSwitchAndroid", () => Explosions(Add<ExplosionSwitchAndroid>("ExplosionSwitchAndroid").cameraShake));
            EngineLoop.RegisterScene("AnimHelper", () => Add<AnimHelper>("Explosion", a => a.reseed_particles = new[] { Particle(a, 0), Particle(a, 1) }));
            EngineLoop.RegisterScene("ObjectDrag", ObjectDrag);
            EngineLoop.RegisterScene("btnRoll", BtnRoll);
            EngineLoop.RegisterScene("Quit", () => Add<Quit>("Quit"));
        }

        // The dye preview; the scene wires each slider to its colour's handler (OpenColor is the button that shows it).
        static void ColorTest()
        {
            ColorTestMgr mgr = Add<ColorTestMgr>("ColorTestMgr");
            GameObject ui = (GameObject)Get(mgr, "goCanvasUI");     // the panel holds the sliders and texts, hidden until OpenColor
            foreach (System.Reflection.FieldInfo f in typeof(ColorTestMgr).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (f.Name.StartsWith("sld") || f.Name.StartsWith("txt")) ((Component)f.GetValue(mgr)).transform.SetParent(ui.transform, false);
            ui.SetActive(false);
            foreach (string c in new[] { "R", "G", "B" })
            {
                Slider("sldHair" + c, mgr).onValueChanged.AddListener(_ => mgr.OnUpdateSliderHair());
                Slider("sldHair2" + c, mgr).onValueChanged.AddListener(_ => mgr.OnUpdateSliderHair2());
                Slider("sldEye" + c, mgr).onValueChanged.AddListener(_ => mgr.OnUpdateSliderEye());
            }
        }

        // Two characters, with 3 hair, 2 second-hair and 3 eye colours, and 2 and 3 outfit textures to cycle.
        static void SpineTest()
        {
            Add<SpineTestMgr>("SpineTestMgr", m =>
            {
                Set(m, "clrHairs1", new[] { Color.red, Color.green, Color.blue });
                Set(m, "clrHairs2", new[] { Color.yellow, Color.cyan });
                Set(m, "clrEyes", new[] { Color.magenta, Color.white, Color.black });
                Set(m, "tx2dChanges1", new[] { new Texture2D { name = "outfit1a" }, new Texture2D { name = "outfit1b" } });
                Set(m, "tx2dChanges2", new[] { new Texture2D { name = "outfit2a" }, new Texture2D { name = "outfit2b" }, new Texture2D { name = "outfit2c" } });
            });
        }

        // The weapon swap on a SkeletonAnimation, repacked into one atlas.
        static void WpTest()
        {
            Add<WpTest>("WpTest", w => { w.skGraphic = null; w.useSkeletonAnimation = true; w.rePack = true; });
        }

        // The weapon swap on both renderers (their defaults), without repacking.
        static void WpTest2()
        {
            Add<WpTest2>("WpTest2");
        }

        static void ZTest()
        {
            Add<ZTestSceneMgr>("ZTestSceneMgr");
        }

        // Three explosions under the switch; the camera it shakes is an object of its own.
        static void Explosions(CameraShake shake)
        {
            Transform sw = shake.transform.parent;
            shake.transform.SetParent(null, false);
            shake.name = "Main Camera";
            for (int i = 0; i < 3; i++) new GameObject("Explosion" + i).transform.SetParent(sw, false);
        }

        // The camera over the play area (x -5.1..2.1, y 14.2..18.2) and the dragged object, with a box to hit, at its middle.
        static void ObjectDrag()
        {
            Add<ObjectDrag>("ObjectDrag", d =>
            {
                Camera cam = (Camera)Get(d, "camMain");
                cam.transform.position = new Vector3(-1.5f, 16.2f, -10f);
                Transform wrapper = (Transform)Get(d, "trfDragWrapper");
                wrapper.position = new Vector3(-1.5f, 16.2f, 0f);
                wrapper.gameObject.AddComponent<BoxCollider>();
            });
        }

        // The auto-skill icon follows BattleMgr's auto mode: a bare BattleMgr (disabled, no battle, no character), switched by its OnOffAutoTemp.
        static void BtnRoll()
        {
            Add<btnRoll>("btnRoll", b => { Set(b, "autoSprite", new Sprite { name = "auto" }); Set(b, "nonAutoSprite", new Sprite { name = "nonAuto" }); });
            EngineLoop.AutoFill = false;
            try
            {
                Add<BattleMgr>("BattleMgr", m =>
                {
                    m.enabled = false;
                    Set(m, "imgBtnAuto", new GameObject("imgBtnAuto").AddComponent<Image>());
                    Set(m, "goAuto", new GameObject("goAuto"));
                    Set(m, "iSkillIds", new int[0]);
                });
            }
            finally { EngineLoop.AutoFill = true; }
        }

        // ---- helpers ----

        // A root object made inactive, set up, then activated (so Awake sees its fields set, as on a scene load).
        static T Add<T>(string name, Action<T> setup = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        static ParticleSystem Particle(Component owner, int i)
        {
            GameObject go = new GameObject("particle" + i);
            go.transform.SetParent(owner.transform, false);
            return go.AddComponent<ParticleSystem>();
        }

        static Slider Slider(string field, Component owner) { return (Slider)Get(owner, field); }

        static object Get(object target, string name) { return target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target); }

        static void Set(object target, string name, object value) { target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value); }
    }
}
