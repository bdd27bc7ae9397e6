// Stand-in for MonoMod.Cil: an IL cursor over a Cecil method body, compiled back to a DynamicMethod.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using OpCode = Mono.Cecil.Cil.OpCode;
using OpCodes = Mono.Cecil.Cil.OpCodes;
using SreOpCode = System.Reflection.Emit.OpCode;
using SreOpCodes = System.Reflection.Emit.OpCodes;

namespace MonoMod.Cil
{
    public enum MoveType { Before, After, AfterLabel }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public static readonly List<Delegate> delegates = new();
        private static readonly Dictionary<string, SreOpCode> sreOps = typeof(SreOpCodes).GetFields().Select(f => (SreOpCode)f.GetValue(null)).ToDictionary(o => o.Name);

        public readonly Mono.Cecil.Cil.MethodBody Body;
        public readonly MethodBase Method;
        public Mono.Collections.Generic.Collection<Instruction> Instrs => Body.Instructions;

        public ILContext(MethodDefinition definition, MethodBase method)
        {
            Body = definition.Body;
            Method = method;
        }

        /// <summary>
        /// Only the method's reflected locals are declared and the body's exception handlers are
        /// never emitted, so locals added to Body.Variables and any try, catch or finally regions
        /// do not reach the built method in this stub, while MonoMod keeps both.
        /// </summary>
        internal DynamicMethod Compile()
        {
            var types = Method.GetParameters().Select(p => p.ParameterType).ToList();
            if (!Method.IsStatic) types.Insert(0, Method.DeclaringType);
            var dm = new DynamicMethod(Method.Name + "_IL", (Method as MethodInfo)?.ReturnType ?? typeof(void), types.ToArray(), Method.DeclaringType, true);
            var g = dm.GetILGenerator();
            var locals = Method.GetMethodBody().LocalVariables.Select(v => g.DeclareLocal(v.LocalType, v.IsPinned)).ToArray();
            var labels = Instrs.ToDictionary(i => i, _ => g.DefineLabel());
            Module module = Method.Module;
            foreach (var ins in Instrs)
            {
                g.MarkLabel(labels[ins]);
                string name = ins.OpCode.Name;
                // Branches and short forms are emitted in their long form, as insertions may move targets out of reach.
                if (name.EndsWith(".s") && name != "ldc.i4.s") name = name[..^2];
                SreOpCode op = sreOps[name];
                switch (ins.Operand)
                {
                    case null: g.Emit(op); break;
                    case Delegate d: EmitDelegateCall(g, d); break;
                    case Instruction target: g.Emit(op, labels[target]); break;
                    case Instruction[] targets: g.Emit(op, targets.Select(t => labels[t]).ToArray()); break;
                    case VariableDefinition v: g.Emit(op, locals[v.Index]); break;
                    case ParameterDefinition p: g.Emit(op, (short)p.Sequence); break;
                    case sbyte b: g.Emit(op, b); break;
                    case int i: g.Emit(op, i); break;
                    case long l: g.Emit(op, l); break;
                    case float f: g.Emit(op, f); break;
                    case double d: g.Emit(op, d); break;
                    case string s: g.Emit(op, s); break;
                    case MethodReference m:
                        var mb = module.ResolveMethod(m.MetadataToken.ToInt32());
                        if (mb is ConstructorInfo c) g.Emit(op, c); else g.Emit(op, (MethodInfo)mb);
                        break;
                    case FieldReference fr: g.Emit(op, module.ResolveField(fr.MetadataToken.ToInt32())); break;
                    case TypeReference tr: g.Emit(op, module.ResolveType(tr.MetadataToken.ToInt32())); break;
                    default: throw new NotSupportedException(ins.ToString());
                }
            }
            return dm;
        }

        /// <summary>The delegate's arguments are on the stack: they are stored, the delegate is loaded, and they go back on top.</summary>
        private static void EmitDelegateCall(ILGenerator g, Delegate d)
        {
            var invoke = d.GetType().GetMethod("Invoke");
            var args = invoke.GetParameters().Select(p => g.DeclareLocal(p.ParameterType)).ToArray();
            for (int i = args.Length - 1; i >= 0; i--) g.Emit(SreOpCodes.Stloc, args[i]);
            g.Emit(SreOpCodes.Ldsfld, typeof(ILContext).GetField(nameof(delegates)));
            g.Emit(SreOpCodes.Ldc_I4, delegates.IndexOf(d));
            g.Emit(SreOpCodes.Callvirt, typeof(List<Delegate>).GetMethod("get_Item"));
            g.Emit(SreOpCodes.Castclass, d.GetType());
            foreach (var a in args) g.Emit(SreOpCodes.Ldloc, a);
            g.Emit(SreOpCodes.Callvirt, invoke);
        }
    }

    public class ILCursor
    {
        private readonly ILContext context;
        private Instruction labelled;
        public int Index;

        public ILCursor(ILContext context) => this.context = context;

        public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            var instrs = context.Instrs;
            for (int i = Index; i + predicates.Length <= instrs.Count; i++)
            {
                if (!predicates.Select((p, k) => p(instrs[i + k])).All(b => b)) continue;
                Index = moveType == MoveType.After ? i + predicates.Length : i;
                labelled = moveType == MoveType.AfterLabel ? instrs[i] : null;
                return this;
            }
            throw new KeyNotFoundException("No match in " + context.Method.Name);
        }

        /// <summary>
        /// This stub has only these two Emit overloads, whereas MonoMod's ILCursor also emits int,
        /// string, type, field and method operands, among others.
        /// </summary>
        public ILCursor Emit(OpCode opcode) => Insert(Instruction.Create(opcode));

        public ILCursor Emit(OpCode opcode, byte value)
        {
            if (opcode.OperandType == Mono.Cecil.Cil.OperandType.ShortInlineVar) return Insert(Instruction.Create(opcode, context.Body.Variables[value]));
            return Insert(Instruction.Create(opcode, value));
        }

        public ILCursor EmitDelegate<T>(T cb) where T : Delegate
        {
            ILContext.delegates.Add(cb);
            var ins = Instruction.Create(OpCodes.Nop);
            ins.OpCode = OpCodes.Call;
            ins.Operand = cb;
            return Insert(ins);
        }

        private ILCursor Insert(Instruction ins)
        {
            context.Instrs.Insert(Index++, ins);
            if (labelled == null) return this;
            // AfterLabel: what branched to the matched instruction now lands on what is emitted before it.
            foreach (var other in context.Instrs)
            {
                if (other.Operand == labelled) other.Operand = ins;
                if (other.Operand is Instruction[] targets) Array.ForEach(Enumerable.Range(0, targets.Length).Where(k => targets[k] == labelled).ToArray(), k => targets[k] = ins);
            }
            labelled = null;
            return this;
        }
    }

    public static class ILPatternMatchingExt
    {
        private static bool Is<T>(MemberReference m, string name) => m.Name == name && m.DeclaringType.FullName.Replace('/', '+') == typeof(T).FullName;

        public static bool MatchCallOrCallvirt<T>(this Instruction i, string name) => (i.OpCode == OpCodes.Call || i.OpCode == OpCodes.Callvirt) && i.Operand is MethodReference m && Is<T>(m, name);
        public static bool MatchCall<T>(this Instruction i, string name) => i.OpCode == OpCodes.Call && i.Operand is MethodReference m && Is<T>(m, name);
        public static bool MatchStfld<T>(this Instruction i, string name) => i.OpCode == OpCodes.Stfld && i.Operand is FieldReference f && Is<T>(f, name);
        public static bool MatchLdstr(this Instruction i, string value) => i.OpCode == OpCodes.Ldstr && (string)i.Operand == value;
        public static bool MatchStelemRef(this Instruction i) => i.OpCode == OpCodes.Stelem_Ref;

        public static bool MatchLdcI4(this Instruction i, int value) => i.OpCode.Code switch
        {
            Code.Ldc_I4 => (int)i.Operand == value,
            Code.Ldc_I4_S => (sbyte)i.Operand == value,
            >= Code.Ldc_I4_M1 and <= Code.Ldc_I4_8 => i.OpCode.Code - Code.Ldc_I4_0 == value,
            _ => false
        };

        public static bool MatchStloc(this Instruction i, int index) => Var(i, index, Code.Stloc, Code.Stloc_S, Code.Stloc_0);
        public static bool MatchLdloc(this Instruction i, int index) => Var(i, index, Code.Ldloc, Code.Ldloc_S, Code.Ldloc_0);
        public static bool MatchLdarg(this Instruction i, int index) => Var(i, index, Code.Ldarg, Code.Ldarg_S, Code.Ldarg_0);

        private static bool Var(Instruction i, int index, Code plain, Code shortForm, Code zero)
        {
            Code code = i.OpCode.Code;
            if (code == plain || code == shortForm) return (i.Operand as VariableDefinition)?.Index == index || (i.Operand as ParameterDefinition)?.Sequence == index;
            return code >= zero && code <= zero + 3 && code - zero == index;
        }
    }
}
