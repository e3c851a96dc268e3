// Stand-in for Debugging Essentials' runtime console: [ConsoleCommand] methods found by reflection and run from a
// command line ("command arg1 \"arg 2\""), with argument conversion and access levels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace DebuggingEssentials
{
    public enum AccessLevel
    {
        Development = 0,
        Admin = 1,
        ADMIN = Admin,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class ConsoleCommand : Attribute
    {
        public string command;
        public string description;
        public AccessLevel accessLevel;

        public ConsoleCommand(AccessLevel accessLevel) : this("", "", accessLevel) { }

        public ConsoleCommand(string command = "", string description = "", AccessLevel accessLevel = AccessLevel.Admin)
        {
            this.command = command;
            this.description = description;
            this.accessLevel = accessLevel;
        }
    }

    public class RuntimeConsole : MonoBehaviour
    {
        /// <summary>Access level of the console: commands that need a higher level are refused.</summary>
        public static AccessLevel accessLevel = AccessLevel.Admin;

        private sealed class Command { public string Name; public MethodInfo Method; public ConsoleCommand Attribute; }

        private static readonly List<object> Registered = new List<object>();
        private static List<Command> _commands;
        private static int _assemblyCount;

        public static void Register(object instance)
        {
            if (instance != null && !Registered.Contains(instance)) Registered.Add(instance);
        }

        public static void Unregister(object instance) => Registered.Remove(instance);

        /// <summary>Parses and runs one command line; returns true when a command ran without error.</summary>
        public static bool ExecuteCommand(string line)
        {
            var parts = Split(line ?? "");
            if (parts.Count == 0) return false;
            string name = parts[0];
            var args = parts.Skip(1).ToArray();

            var matches = Commands().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0) { Debug.LogWarning($"Unknown command '{name}'"); return false; }

            foreach (var cmd in matches)
            {
                if (!TryConvert(cmd.Method.GetParameters(), args, out var values)) continue;
                if ((int)cmd.Attribute.accessLevel > (int)accessLevel)
                {
                    Debug.LogWarning($"Command '{cmd.Name}' needs access level {cmd.Attribute.accessLevel}, console is {accessLevel}");
                    return false;
                }
                return Invoke(cmd, values);
            }
            var usage = string.Join(" | ", matches.Select(c => c.Name + " " + string.Join(" ", c.Method.GetParameters().Select(p => $"<{p.ParameterType.Name} {p.Name}>"))));
            Debug.LogWarning($"Wrong arguments for '{name}'. Usage: {usage}");
            return false;
        }

        private static bool Invoke(Command cmd, object[] values)
        {
            var method = cmd.Method;
            var targets = new List<object>();
            if (method.IsStatic) targets.Add(null);
            else
            {
                var type = method.DeclaringType;
                foreach (var o in Registered.ToArray())
                    if (type.IsInstanceOfType(o) && IsAlive(o)) targets.Add(o);
                if (targets.Count == 0 && typeof(UnityEngine.Object).IsAssignableFrom(type))
                    targets.AddRange(UnityEngine.Object.FindObjectsOfType(type));
                if (targets.Count == 0) { Debug.LogWarning($"Command '{cmd.Name}': no live {type.Name} to run it on"); return false; }
            }
            try
            {
                foreach (var target in targets)
                {
                    var result = method.Invoke(target, values);
                    Debug.Log(method.ReturnType == typeof(void) ? $"Executed '{cmd.Name}'" : $"Executed '{cmd.Name}': {result}");
                }
                return true;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return false;
            }
        }

        private static bool IsAlive(object o) => !(o is UnityEngine.Object uo) || uo != null;

        private static List<Command> Commands()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_commands != null && assemblies.Length == _assemblyCount) return _commands;
            _assemblyCount = assemblies.Length;
            _commands = new List<Command>();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var asm in assemblies)
            {
                if (asm.IsDynamic) continue;
                // only assemblies that can hold [ConsoleCommand]: others may carry attributes that do not load here
                if (asm != typeof(ConsoleCommand).Assembly && asm.GetReferencedAssemblies().All(r => r.Name != typeof(ConsoleCommand).Assembly.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                foreach (var m in type.GetMethods(flags))
                {
                    var attr = m.GetCustomAttribute<ConsoleCommand>();
                    if (attr == null || m.ContainsGenericParameters) continue;
                    _commands.Add(new Command { Name = string.IsNullOrEmpty(attr.command) ? m.Name : attr.command, Method = m, Attribute = attr });
                }
            }
            return _commands;
        }

        private static bool TryConvert(ParameterInfo[] ps, string[] args, out object[] values)
        {
            values = null;
            if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) return false;
            var result = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= args.Length) { result[i] = ps[i].DefaultValue; continue; }
                if (!TryParse(args[i], ps[i].ParameterType, out result[i])) return false;
            }
            values = result;
            return true;
        }

        private static bool TryParse(string s, Type t, out object value)
        {
            var inv = CultureInfo.InvariantCulture;
            value = null;
            if (t == typeof(string)) { value = s; return true; }
            if (t.IsEnum)
            {
                if (!Enum.TryParse(t, s, true, out var e)) return false;
                value = e; return true;
            }
            if (t == typeof(bool))
            {
                if (bool.TryParse(s, out var b)) { value = b; return true; }
                if (s == "1" || s == "0") { value = s == "1"; return true; }
                return false;
            }
            if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out var iv)) { value = iv; return true; }
            if (t == typeof(long) && long.TryParse(s, NumberStyles.Integer, inv, out var lv)) { value = lv; return true; }
            if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out var fv)) { value = fv; return true; }
            if (t == typeof(double) && double.TryParse(s, NumberStyles.Float, inv, out var dv)) { value = dv; return true; }
            return false;
        }

        private static List<string> Split(string line)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) parts.Add(sb.ToString());
                    sb.Clear(); any = false;
                }
                else { sb.Append(c); any = true; }
            }
            if (any) parts.Add(sb.ToString());
            return parts;
        }
    }
}
