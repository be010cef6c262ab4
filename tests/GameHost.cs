using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Boots the game the way `dotnet run --project player` does, in a save folder of its own, with the
/// game's static state as a new process has it.
/// </summary>
public sealed class GameHost : IDisposable
{
    public readonly string DataPath;

    public GameHost(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        ResetStatics();
        UnityEngine.Random.InitState(7);
        Program.Boot();
    }

    /// <summary>Runs player commands, one a line; returns what they print.</summary>
    public string Run(params string[] lines)
    {
        return string.Concat(lines.Select(Program.Run));
    }

    /// <summary>Quits (the game saves) and starts again on the same save folder.</summary>
    public GameHost Restart()
    {
        Application.Quit();
        Engine.Reset();
        return new GameHost(DataPath);
    }

    public T Field<T>(object target, string name) { return Scenes.Get<T>(target, name); }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Runs a static constructor again (reflection's Invoke skips one that already ran).</summary>
    static unsafe void RunInitializer(ConstructorInfo initializer)
    {
        ((delegate*<void>)initializer.MethodHandle.GetFunctionPointer())();
    }

    /// <summary>Puts every static field of the game and the stand-ins back to its initial value.</summary>
    static void ResetStatics()
    {
        Engine.Reset();
        Debug.ErrorCount = 0;
        Debug.LastError = null;
        Input.EndFrame();
        PlayerPrefs.Reload();
        Assembly[] assemblies = { typeof(Manager).Assembly, typeof(UIButton).Assembly };
        foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
        {
            if (type.Namespace == "UnityEngine" || type.IsGenericTypeDefinition && !type.IsAbstract)
                continue;
            Type[] closed = type.IsGenericTypeDefinition
                ? assemblies.SelectMany(a => a.GetTypes()).Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == type)
                    .Select(t => type.MakeGenericType(t)).ToArray()
                : new[] { type };
            foreach (Type t in closed)
            {
                FieldInfo[] fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsLiteral).ToArray();
                foreach (FieldInfo f in fields)
                {
                    if (!f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    else
                        f.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(f.GetValue(null), null);
                }
                if (t.TypeInitializer != null && !fields.Any(f => f.IsInitOnly))
                    RunInitializer(t.TypeInitializer);
            }
        }
    }
}
