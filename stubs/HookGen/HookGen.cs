// Stand-in for the generated On./IL. hook events: each event adds a Hook or an ILHook on the method it names.
using System;
using System.Linq;
using System.Reflection;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

public static class HookGen
{
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

    /// <summary>The method is the one declared on the event's type whose name and parameters the hook's type spells.</summary>
    public static void Add(Delegate hook)
    {
        Type hookType = hook.GetType();
        Type owner = typeof(HookGen).Assembly.GetType(hookType.DeclaringType.FullName.Substring(3));
        string name = hookType.Name.Substring(5);
        var ps = hookType.GetMethod("Invoke").GetParameters().Skip(1).Select(p => p.ParameterType).ToArray();
        MethodBase method = owner.GetMethods(All).Cast<MethodBase>().Concat(owner.GetConstructors(All)).First(m =>
        {
            string n = m.IsConstructor ? "ctor" : m.Name;
            return (name == n || name.StartsWith(n + "_")) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(ps.Skip(m.IsStatic ? 0 : 1));
        });
        new Hook(method, hook);
    }

    public static void IL(Type owner, string name, ILContext.Manipulator manipulator)
    {
        MethodBase method = name == "ctor" ? owner.GetConstructors(All).Single() : owner.GetMethod(name, All);
        new ILHook(method, manipulator);
    }
}
