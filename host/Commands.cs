// The typed input: `Type.Method args…` (a tap or the scene's button wiring), `type Type.field text`, `wait S`, `screen`, `toggle PATH on|off`, `key K`, `tap X Y`, `hold X Y`, `release`, `quit`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityStandIn;

namespace GameHost
{
    public static class Commands
    {
        const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // Runs one line and writes what it prints to `output` (a method's result, a member's value); false once the line is `quit`.
        public static bool Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            try
            {
                switch (parts[0])
                {
                    case "quit":
                        return false;
                    case "wait":
                        Boot.Run(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : Boot.Step);
                        return true;
                    case "slide":       // `slide PATH V`: drags the slider at that object path to V
                        foreach (Component c in EngineLoop.FindAll(typeof(UnityEngine.UI.Slider), false))
                            if (PathOf(c.transform) == parts[1]) ((UnityEngine.UI.Slider)c).value = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        return true;
                    case "toggle":      // `toggle PATH on|off`: sets the toggle at that object path (its change event fires)
                        foreach (Component c in EngineLoop.FindAll(typeof(UnityEngine.UI.Toggle), false))
                            if (PathOf(c.transform) == parts[1]) ((UnityEngine.UI.Toggle)c).isOn = parts[2] == "on";
                        return true;
                    case "screen":
                        foreach (string s in Screen()) output.WriteLine(s);
                        return true;
                    case "type":
                        TypeInto(parts[1], string.Join(" ", parts, 2, parts.Length - 2));
                        return true;
                    case "key":         // a key down for one frame (e.g. `key Escape`)
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                        return true;
                    case "tap":         // mouse button 0 down at screen point X Y for one frame, then up
                    case "hold":        // down at X Y and held (a later `hold` moves it) until `release`
                        Input.PressMouse(new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0f));
                        if (parts[0] == "tap") Input.ReleaseMouse();
                        return true;
                    case "release":
                        Input.ReleaseMouse();
                        return true;
                }
                object result = Call(parts[0], parts, out bool isVoid);
                if (!isVoid) output.WriteLine(parts[0] + " = " + (result ?? "null"));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Debug.LogException(e.InnerException);      // the game's own handler threw: logged as the engine logs it
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + line.Trim() + ": " + e.Message);
            }
            return true;
        }

        public static string Run(string line)
        {
            StringWriter w = new StringWriter();
            Run(line, w);
            return w.ToString();
        }

        // Every active text as `object/path: text`.
        public static List<string> Screen()
        {
            List<string> lines = new List<string>();
            HashSet<Transform> hidden = new HashSet<Transform>();     // a disabled canvas hides what is under it
            foreach (Component c in EngineLoop.FindAll(typeof(Canvas), false))
                if (!((Canvas)c).enabled) hidden.Add(c.transform);
            foreach (Component c in EngineLoop.FindAll(typeof(TMP_Text), false))
            {
                TMP_Text t = (TMP_Text)c;
                if (!t.enabled || string.IsNullOrEmpty(t.text) || Hidden(t.transform, hidden)) continue;
                lines.Add(PathOf(t.transform) + ": " + t.text.Replace("\n", "\\n"));
            }
            return lines;
        }

        static bool Hidden(Transform t, HashSet<Transform> hidden)
        {
            for (; t != null; t = t.parent)
                if (hidden.Contains(t)) return true;
            return false;
        }

        public static string PathOf(Transform t)
        {
            StringBuilder sb = new StringBuilder(t.name);
            for (Transform p = t.parent; p != null; p = p.parent) sb.Insert(0, p.name + "/");
            return sb.ToString();
        }

        static object Call(string target, string[] parts, out bool isVoid)
        {
            int dot = target.LastIndexOf('.');
            if (dot <= 0) throw new ArgumentException("expected Type.Method, type Type.field text, wait S, screen or quit");
            // `Type#N.Method`: the N-th live object of that type (e.g. `EventTab#4.BtnOpenEvent`, the fifth tab).
            string[] typeAt = target.Substring(0, dot).Split('#');
            int at = typeAt.Length > 1 ? int.Parse(typeAt[1], CultureInfo.InvariantCulture) : 0;
            Type type = FindType(typeAt[0]);
            string name = target.Substring(dot + 1);
            int argc = parts.Length - 1;
            foreach (MethodInfo m in type.GetMethods(Flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                int required = 0;
                foreach (ParameterInfo p in ps) if (!p.IsOptional) required++;
                if (argc < required || argc > ps.Length) continue;
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) args[i] = i < argc ? Convert(parts[i + 1], ps[i].ParameterType) : ps[i].DefaultValue;
                object self = null;
                if (!m.IsStatic)
                {
                    self = Live(type, at);
                    if (self == null) throw new InvalidOperationException("no live " + type.Name);
                }
                isVoid = m.ReturnType == typeof(void);
                if (isVoid && !Input.GetMouseButton(0))     // the tap a typed handler call stands for: button 0 down and up in the next frame
                {
                    Input.PressMouse(Input.mousePosition);
                    Input.ReleaseMouse();
                }
                return m.Invoke(self, args);
            }
            // No such method: a field or property is read (`Type.member`), e.g. to look at a value.
            MemberInfo[] members = argc == 0 ? type.GetMember(name, MemberTypes.Field | MemberTypes.Property, Flags) : new MemberInfo[0];
            if (members.Length > 0)
            {
                isVoid = false;
                bool isStatic = members[0] is FieldInfo fi ? fi.IsStatic : ((PropertyInfo)members[0]).GetGetMethod(true).IsStatic;
                object owner = isStatic ? null : Live(type, at);
                return members[0] is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)members[0]).GetValue(owner);
            }
            throw new MissingMethodException(type.Name, name + " with " + argc + " argument(s)");
        }

        // `type Type.field text…`: the text typed into the input field that field holds (of the live object, or static).
        static void TypeInto(string target, string text)
        {
            int dot = target.LastIndexOf('.');
            Type type = FindType(target.Substring(0, Math.Max(dot, 0)));
            FieldInfo f = type.GetField(target.Substring(dot + 1), Flags);
            if (f == null) throw new MissingFieldException(type.Name, target.Substring(dot + 1));
            ((TMP_InputField)f.GetValue(f.IsStatic ? null : Live(type))).text = text;
        }

        // The live object of that type: an active one first.
        static object Live(Type type, int at = 0)
        {
            List<Component> list = EngineLoop.FindAll(type, false);
            if (list.Count == 0) list = EngineLoop.FindAll(type, true);
            return list.Count > at ? list[at] : null;
        }

        static Type FindType(string name)
        {
            foreach (Assembly a in new[] { typeof(MainMgr).Assembly, typeof(GameObject).Assembly })
                foreach (Type t in a.GetTypes())
                    if (t.FullName == name || t.Name == name) return t;
            throw new ArgumentException("no type " + name);
        }

        static object Convert(string s, Type type)
        {
            if (s == "null") return null;
            if (Nullable.GetUnderlyingType(type) != null) type = Nullable.GetUnderlyingType(type);
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(System.Numerics.BigInteger)) return System.Numerics.BigInteger.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(UnityEngine.EventSystems.PointerEventData))     // a touch at screen point `x,y`
            {
                string[] xy = s.Split(',');
                return new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) };
            }
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
