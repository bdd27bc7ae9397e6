// Stand-in for MonoMod.RuntimeDetour: Hook and ILHook as real detours, made through Lib.Harmony.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using Mono.Cecil;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour
{
    /// <summary>
    /// Unlike MonoMod's Hook, which is IDisposable and undone by Dispose, this stub's Hook has no
    /// way to be removed, so the hook stays on the method for the rest of the process.
    /// </summary>
    public class Hook
    {
        public Hook(MethodBase from, MethodInfo to) : this(from, to, null) { }
        public Hook(MethodBase from, Delegate to) : this(from, to.Method, to.Target) { }
        private Hook(MethodBase from, MethodInfo to, object target) => Detours.Of(from).hooks.Add((to, target));
    }

    /// <summary>
    /// Likewise this ILHook cannot be disposed, while MonoMod's ILHook is IDisposable and undone by
    /// Dispose.
    /// </summary>
    public class ILHook
    {
        public ILHook(MethodBase method, ILContext.Manipulator manipulator) => Detours.Of(method).Manipulate(manipulator);
    }

    /// <summary>The hooks and the IL body of one patched method; a Harmony prefix runs them.</summary>
    internal class Detours
    {
        private static readonly Dictionary<MethodBase, Detours> all = new();
        private static readonly Harmony harmony = new("stubs.monomod");
        [ThreadStatic] private static MethodBase noteMethod;
        [ThreadStatic] private static int noteIndex;

        private readonly MethodBase method;
        internal readonly List<(MethodInfo to, object target)> hooks = new();
        private ILContext il;
        private DynamicMethod body;
        private Func<object[], object> callAgain;
        private readonly Dictionary<(Type, int), Delegate> origs = new();

        private Detours(MethodBase method) => this.method = method;

        internal static Detours Of(MethodBase m)
        {
            if (all.TryGetValue(m, out var d)) return d;
            all[m] = d = new Detours(m);
            Type ret = (m as MethodInfo)?.ReturnType ?? typeof(void);
            MethodInfo prefix = ret == typeof(void) ? typeof(Detours).GetMethod(nameof(PrefixVoid), BindingFlags.NonPublic | BindingFlags.Static)
                : typeof(Prefix<>).MakeGenericType(ret).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
            harmony.Patch(m, new HarmonyMethod(prefix));
            return d;
        }

        internal void Manipulate(ILContext.Manipulator manipulator)
        {
            if (il == null)
            {
                var module = ModuleDefinition.ReadModule(method.Module.Assembly.Location);
                il = new ILContext((MethodDefinition)module.LookupToken(method.MetadataToken), method);
            }
            manipulator(il);
            body = il.Compile();
        }

        private static bool PrefixVoid(MethodBase __originalMethod, object __instance, object[] __args) => Run(__originalMethod, __instance, __args, out _);

        private static class Prefix<T>
        {
            private static bool Run(MethodBase __originalMethod, object __instance, object[] __args, ref T __result)
            {
                if (Detours.Run(__originalMethod, __instance, __args, out object result)) return true;
                __result = (T)result;
                return false;
            }
        }

        /// <summary>Runs the next hook of the chain, or the IL body; true lets the method's own body run.</summary>
        private static bool Run(MethodBase m, object self, object[] args, out object result)
        {
            var d = all[m];
            int next = 0;
            if (noteMethod == m)
            {
                next = noteIndex;
                noteMethod = null;
            }
            result = null;
            int skip = m.IsStatic ? 0 : 1;
            object[] full;
            if (next < d.hooks.Count)
            {
                var (to, target) = d.hooks[d.hooks.Count - 1 - next];
                full = new object[] { d.MakeOrig(to.GetParameters()[0].ParameterType, next + 1) }.Concat(new[] { self }.Skip(1 - skip)).Concat(args).ToArray();
                result = to.Invoke(target, BindingFlags.DoNotWrapExceptions, null, full, null);
                skip++;
            }
            else if (d.body != null)
            {
                full = new[] { self }.Skip(1 - skip).Concat(args).ToArray();
                result = d.body.Invoke(null, BindingFlags.DoNotWrapExceptions, null, full, null);
            }
            else return true;
            Array.Copy(full, skip, args, 0, args.Length);
            return false;
        }

        /// <summary>An orig delegate of the hook's type, made once: it calls the method again, past the hooks up to next.</summary>
        private Delegate MakeOrig(Type type, int next)
        {
            if (origs.TryGetValue((type, next), out var made)) return made;
            var invoke = type.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var arr = Expression.Variable(typeof(object[]));
            var res = Expression.Variable(typeof(object));
            var body = new List<Expression>
            {
                Expression.Assign(arr, Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))))),
                Expression.Assign(res, Expression.Call(Expression.Constant(this), typeof(Detours).GetMethod(nameof(CallNext), BindingFlags.NonPublic | BindingFlags.Instance), Expression.Constant(next), arr))
            };
            for (int i = 0; i < ps.Length; i++)
                if (ps[i].IsByRef) body.Add(Expression.Assign(ps[i], Expression.Convert(Expression.ArrayIndex(arr, Expression.Constant(i)), ps[i].Type)));
            if (invoke.ReturnType != typeof(void)) body.Add(Expression.Convert(res, invoke.ReturnType));
            return origs[(type, next)] = Expression.Lambda(type, Expression.Block(invoke.ReturnType, new[] { arr, res }, body), ps).Compile();
        }

        private object CallNext(int next, object[] args)
        {
            callAgain ??= MakeCallAgain();
            noteMethod = method;
            noteIndex = next;
            try { return callAgain(args); }
            finally { noteMethod = null; }
        }

        /// <summary>Calls the method non-virtually with its self and arguments taken from an array, writing out/ref ones back.</summary>
        private Func<object[], object> MakeCallAgain()
        {
            var types = method.GetParameters().Select(p => p.ParameterType).ToList();
            if (!method.IsStatic) types.Insert(0, method.DeclaringType);
            var dm = new DynamicMethod("again_" + method.Name, typeof(object), new[] { typeof(object[]) }, method.DeclaringType, true);
            var g = dm.GetILGenerator();
            var byRefs = new Dictionary<int, LocalBuilder>();
            for (int i = 0; i < types.Count; i++)
            {
                Type t = types[i].IsByRef ? types[i].GetElementType() : types[i];
                g.Emit(OpCodes.Ldarg_0);
                g.Emit(OpCodes.Ldc_I4, i);
                g.Emit(OpCodes.Ldelem_Ref);
                g.Emit(OpCodes.Unbox_Any, t);
                if (!types[i].IsByRef) continue;
                byRefs[i] = g.DeclareLocal(t);
                g.Emit(OpCodes.Stloc, byRefs[i]);
                g.Emit(OpCodes.Ldloca, byRefs[i]);
            }
            if (method is ConstructorInfo ctor) g.Emit(OpCodes.Call, ctor);
            else g.Emit(OpCodes.Call, (MethodInfo)method);
            Type ret = (method as MethodInfo)?.ReturnType ?? typeof(void);
            if (ret == typeof(void)) g.Emit(OpCodes.Ldnull);
            else if (ret.IsValueType) g.Emit(OpCodes.Box, ret);
            foreach (var (i, local) in byRefs)
            {
                g.Emit(OpCodes.Ldarg_0);
                g.Emit(OpCodes.Ldc_I4, i);
                g.Emit(OpCodes.Ldloc, local);
                g.Emit(OpCodes.Box, local.LocalType);
                g.Emit(OpCodes.Stelem_Ref);
            }
            g.Emit(OpCodes.Ret);
            return dm.CreateDelegate<Func<object[], object>>();
        }
    }
}
