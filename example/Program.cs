// The start: builds one scene with the engine stand-in, as the engine's host would, and runs frames
// driven by typed commands (one a line on standard input). It prints what the game logs, the GUI labels
// as they are drawn, and what `show` asks for.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Example
{
    const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Key words allowed besides single characters; the typed word is lowered first, so "Space"
    /// matches too.
    /// </summary>
    static readonly string[] KeyNames = { "tab", "space", "left", "right", "up", "down", "escape", "return", "backspace", "mouse0", "mouse1", "mouse2" };
    /// <summary>
    /// Labels of the previous frame, kept across commands so that Frames prints only when they
    /// change.
    /// </summary>
    static string lastLabels = "";

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "space";
        Scenes.Density = args.Length > 1 ? args[1] : "drareria";
        // An unknown scene exits with code 1 before anything is built.
        if (!Scenes.Names.Contains(scene)) { Console.WriteLine("Unknown scene " + scene + "; one of: " + string.Join(", ", Scenes.Names)); return 1; }
        EngineHost.SceneBuilder = Scenes.Build;
        EngineHost.Build(scene);
        Console.WriteLine("Scene " + scene + " built. Commands: KEYS [N], mouse DX DY [N], point X Y, wait N, click TEXT, use NAME, move NAME X Y Z, look NAME TARGET, set [NAME] COMPONENT.FIELD VALUE, show NAME|COMPONENT.FIELD, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and #-lines are skipped without echo, so a script piped to standard
            // input can carry notes.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // A missing argument or a bad number in one command prints its message, and the loop
            // goes on to the next line.
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("Error: " + e.Message); }
        }
        EngineHost.Quit();
        return 0;
    }

    // Runs frames, printing the GUI labels when they change.
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
            string labels = string.Join(" | ", EngineHost.Drawn);
            // An empty frame prints nothing but still resets lastLabels, so labels A, then none,
            // then A again print A twice.
            if (labels != lastLabels && labels.Length > 0) Console.WriteLine("GUI: " + labels);
            lastLabels = labels;
        }
    }

    static void Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the command word with inner spaces kept: for "click Start Game"
        // it is "Start Game".
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "wait": Frames(Int(w, 1, 1)); break;
            case "point": EngineHost.SetMousePosition(F(w[1]), F(w[2])); Frames(1); break;
            case "mouse":
                // The axes are set back to zero after the frames, so the motion stops with the
                // command.
                EngineHost.SetAxis("Mouse X", F(w[1])); EngineHost.SetAxis("Mouse Y", F(w[2]));
                Frames(Int(w, 3, 1));
                EngineHost.SetAxis("Mouse X", 0); EngineHost.SetAxis("Mouse Y", 0);
                break;
            case "click":
                EngineHost.Click(rest); Frames(1);
                // Drawn is checked after the frame has run, so the message means the label was not
                // drawn in that frame.
                if (!EngineHost.Drawn.Contains(rest)) Console.WriteLine("No button \"" + rest + "\" is drawn");
                break;
            case "use":
                if (!Scenes.Use(Need(rest))) Console.WriteLine("Nobody here can use " + rest);
                Frames(1);
                EngineHost.Release("f");
                break;
            case "move":
                int n = w.Length;
                // The last three words are the coordinates and the words between are the name:
                // "move FPS Player 1 2 3" puts FPS Player at (1, 2, 3).
                Need(string.Join(" ", w[1..(n - 3)])).transform.position = new Vector3(F(w[n - 3]), F(w[n - 2]), F(w[n - 1]));
                Frames(1);
                break;
            case "look":
                // Names may hold spaces: the first split into two known names wins.
                int k = Enumerable.Range(2, w.Length - 2).FirstOrDefault(i => Scenes.Find(string.Join(" ", w[1..i])) != null && Scenes.Find(string.Join(" ", w[i..])) != null);
                // FirstOrDefault gives 0 when no split works, and 0 is never a real split because
                // candidates start at 2; with "look A B" the only candidate is 2, which gives A
                // and B.
                if (k == 0) throw new ArgumentException("No objects named so in: " + rest);
                Need(string.Join(" ", w[1..k])).transform.LookAt(Need(string.Join(" ", w[k..])).transform);
                Frames(1);
                break;
            case "set": Set(w); break;
            case "show": Show(rest); break;
            default:
                string[] keys = w[0].Split('+');
                // Keys joined by + are held together, as in "w+space 10"; any single character
                // counts as a key, and longer parts count only if KeyNames lists them.
                string bad = keys.FirstOrDefault(k => k.Length != 1 && !KeyNames.Contains(k.ToLowerInvariant()));
                if (bad != null) { Console.WriteLine("Unknown command or key: " + bad); return; }
                EngineHost.Hold(keys);
                Frames(Int(w, 1, 1));
                EngineHost.Release(keys);
                break;
        }
    }

    /// <summary>
    /// A missing argument gives the fallback; an argument that is present but not a number makes
    /// int.Parse throw, and Main reports that.
    /// </summary>
    static int Int(string[] w, int i, int fallback) { return w.Length > i ? int.Parse(w[i]) : fallback; }
    /// <summary>
    /// Invariant culture makes "1.5" parse the same way on every machine locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Need(string name)
    {
        GameObject go = Scenes.Find(name);
        if (go == null) throw new ArgumentException("No object named " + name);
        return go;
    }

    // COMPONENT.FIELD on NAME, or a static field of a type.
    static (object target, MemberInfo member) Member(string name, string path)
    {
        string[] p = path.Split('.');
        if (p.Length != 2) throw new ArgumentException("Write COMPONENT.FIELD, not " + path);
        // The type is looked up by short name in every assembly this one references, then in this
        // one; the first type with that name wins, and it matters only for static access.
        Type type = typeof(Scenes).Assembly.GetReferencedAssemblies().Select(Assembly.Load).Append(typeof(Scenes).Assembly)
            .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == p[0]);
        object target = null;
        if (name != null)
        {
            // On a named object the component is matched by its exact runtime type name, so a base
            // class name does not match; that runtime type then decides where the member is
            // sought.
            target = Need(name).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == p[0]);
            if (target == null) throw new ArgumentException(name + " has no component " + p[0]);
            type = target.GetType();
        }
        if (type == null) throw new ArgumentException("No type " + p[0]);
        // Without a name only static members are sought, and FlattenHierarchy also finds public
        // and protected statics declared on base types.
        BindingFlags flags = (name == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        MemberInfo m = (MemberInfo)type.GetField(p[1], flags) ?? type.GetProperty(p[1], flags);
        if (m == null) throw new ArgumentException(p[0] + " has no field " + p[1]);
        return (target, m);
    }

    // set [NAME] COMPONENT.FIELD VALUE: the NAME (spaces allowed) runs up to the first COMPONENT.FIELD word.
    static void Set(string[] w)
    {
        // The member word is the first word from index 1 that contains a dot, starts with a letter
        // and is not an object name; "set FPS Player FPSPlayer.speed 5" gives at = 3 and the name
        // FPS Player, while at = 1 means a static member.
        int at = Array.FindIndex(w, 1, x => x.Contains('.') && char.IsLetter(x[0]) && Scenes.Find(x) == null);
        if (at < 0 || at == w.Length - 1) throw new ArgumentException("Write set [NAME] COMPONENT.FIELD VALUE");
        var (target, m) = Member(at > 1 ? string.Join(" ", w[1..at]) : null, w[at]);
        Type type = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        object value = Parse(type, string.Join(" ", w.Skip(at + 1)));
        if (m is FieldInfo fi) fi.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
        Console.WriteLine(w[at] + " = " + Format(value));
    }

    static object Parse(Type type, string text)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // Vectors are written x,y,z; float parsing ignores spaces around each part, so "1, 2, 3"
        // also works, while fewer than three parts fail.
        if (type == typeof(Vector3)) { float[] v = text.Split(',').Select(F).ToArray(); return new Vector3(v[0], v[1], v[2]); }
        if (type == typeof(GameObject)) return Need(text);
        if (typeof(Component).IsAssignableFrom(type)) return Need(text).GetComponent(type);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void Show(string what)
    {
        // A dotted word that is not an object's name is read as a static Type.Field; anything else
        // must be an object name.
        if (what.Contains('.') && Scenes.Find(what) == null)
        {
            var (_, m) = Member(null, what);
            Console.WriteLine(what + " = " + Format(m is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)m).GetValue(null)));
            return;
        }
        GameObject go = Need(what);
        Transform t = go.transform;
        Console.WriteLine(go.name + ": active " + go.activeSelf + ", position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale
            + ", children [" + string.Join(", ", t.Cast<Transform>().Select(c => c.name)) + "]");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var fields = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Format(f.GetValue(c)));
            string state = c is Behaviour b ? (b.enabled ? "" : " (disabled)") : "";
            if (c is MeshFilter mf && mf.sharedMesh != null) fields = fields.Prepend("mesh=" + Format(mf.sharedMesh));
            Console.WriteLine("  " + c.GetType().Name + state + ": " + string.Join(", ", fields));
        }
    }

    static string Format(object v)
    {
        // The second test goes through UnityEngine.Object's own == operator, so any object that
        // operator counts as null also prints as null.
        if (v == null || (v is UnityEngine.Object o && o == null)) return "null";
        // The triangle count is the index count divided by three: 36 indices print as 12
        // triangles.
        if (v is Mesh mesh) return mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles";
        if (v is UnityEngine.Object uo) return uo.name == "" ? uo.GetType().Name : uo.name;
        // Floats print with at most three decimals: 1.23456 gives 1.235 and 2 gives 2.
        if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
        if (v is string s) return "\"" + s + "\"";
        if (v is Array a) return a.GetType().GetElementType().Name + "[" + a.Length + "]";
        if (v is ICollection col) return v.GetType().Name + "(" + col.Count + ")";
        return v.ToString();
    }
}
