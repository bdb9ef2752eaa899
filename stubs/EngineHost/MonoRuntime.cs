// Engine stand-in: the Mono embedding calls the native engine makes, reached from managed code through "__Internal".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EngineHost
{
    /// <summary>
    /// Registers a managed body for each InternalCall extern of the scripts' assembly that has one, as the engine does
    /// with mono_add_internal_call, and converts the Mono objects (strings, arrays) that cross those calls.
    /// </summary>
    public static class MonoRuntime
    {
        [DllImport("__Internal")] static extern void mono_add_internal_call(string name, IntPtr method);
        [DllImport("__Internal")] static extern IntPtr mono_domain_get();
        [DllImport("__Internal")] static extern IntPtr mono_string_chars(IntPtr s);
        [DllImport("__Internal")] static extern int mono_string_length(IntPtr s);
        [DllImport("__Internal")] static extern IntPtr mono_string_new_wrapper(string text);
        [DllImport("__Internal")] static extern IntPtr mono_class_from_mono_type(IntPtr type);
        [DllImport("__Internal")] static extern IntPtr mono_array_new(IntPtr domain, IntPtr eclass, UIntPtr n);
        [DllImport("__Internal")] static extern IntPtr mono_array_addr_with_size(IntPtr array, int size, UIntPtr idx);
        [DllImport("__Internal")] static extern void mono_gc_wbarrier_set_arrayref(IntPtr array, IntPtr slot, IntPtr value);

        // The delegates behind the registered function pointers; they must outlive every call.
        static readonly List<Delegate> kept = new List<Delegate>();
        static ModuleBuilder module;
        static bool registered;

        /// <summary>
        /// Registers the bodies in <paramref name="handlers"/> (nested classes named like the script classes, methods
        /// named like the externs) for the InternalCalls in the assembly of <paramref name="scripts"/>. Must run before
        /// any script method that makes such a call is compiled. An extern with no body stays unregistered (mono reports
        /// it if a script reaches it). Throws, listing them, if any body has another shape.
        /// </summary>
        public static void RegisterAll(Assembly scripts, Type handlers)
        {
            if (registered)
                return;
            var problems = new List<string>();
            var pending = new List<KeyValuePair<string, MethodInfo>>();
            foreach (Type t in scripts.GetTypes())
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((m.MethodImplementationFlags & MethodImplAttributes.InternalCall) == 0)
                        continue;
                    string name = t.FullName.Replace('+', '/') + "::" + m.Name;
                    MethodInfo body = handlers.GetNestedType(t.Name, BindingFlags.Public | BindingFlags.NonPublic)
                        ?.GetMethod(m.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (body == null)
                        continue;
                    if (!SameShape(m, body))
                        problems.Add(name + ": body has another signature");
                    else
                        pending.Add(new KeyValuePair<string, MethodInfo>(name, body));
                }
            }
            if (problems.Count > 0)
                throw new InvalidOperationException("Internal calls left unregistered:\n  " + string.Join("\n  ", problems));

            module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("EngineHostCalls"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("EngineHostCalls");
            foreach (var p in pending)
            {
                Delegate d = Delegate.CreateDelegate(DelegateTypeFor(p.Value), p.Value);
                kept.Add(d);
                mono_add_internal_call(p.Key, Marshal.GetFunctionPointerForDelegate(d));
            }
            registered = true;
        }

        // Mono passes strings, arrays and other objects as pointers; everything else crosses as it is.
        static Type Native(Type t)
        {
            return t.IsValueType || t.IsByRef ? t : typeof(IntPtr);
        }

        static bool SameShape(MethodInfo ext, MethodInfo body)
        {
            var a = ext.GetParameters();
            var b = body.GetParameters();
            return a.Length == b.Length && Native(ext.ReturnType) == body.ReturnType
                && a.Select(p => Native(p.ParameterType)).SequenceEqual(b.Select(p => p.ParameterType));
        }

        // A delegate type with the body's signature; bools cross as one byte, like MonoBoolean.
        static Type DelegateTypeFor(MethodInfo body)
        {
            TypeBuilder tb = module.DefineType("Call_" + kept.Count, TypeAttributes.Public | TypeAttributes.Sealed, typeof(MulticastDelegate));
            tb.DefineConstructor(MethodAttributes.RTSpecialName | MethodAttributes.SpecialName | MethodAttributes.HideBySig | MethodAttributes.Public,
                CallingConventions.Standard, new[] { typeof(object), typeof(IntPtr) })
                .SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            ParameterInfo[] ps = body.GetParameters();
            MethodBuilder invoke = tb.DefineMethod("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.Virtual,
                body.ReturnType, ps.Select(p => p.ParameterType).ToArray());
            invoke.SetImplementationFlags(MethodImplAttributes.Runtime | MethodImplAttributes.Managed);
            var u1 = new CustomAttributeBuilder(typeof(MarshalAsAttribute).GetConstructor(new[] { typeof(UnmanagedType) }), new object[] { UnmanagedType.U1 });
            if (body.ReturnType == typeof(bool))
                invoke.DefineParameter(0, ParameterAttributes.Retval, null).SetCustomAttribute(u1);
            for (int i = 0; i < ps.Length; ++i)
            {
                ParameterBuilder pb = invoke.DefineParameter(i + 1, ParameterAttributes.None, ps[i].Name);
                if (ps[i].ParameterType == typeof(bool))
                    pb.SetCustomAttribute(u1);
            }
            return tb.CreateType();
        }

        /// <summary>A MonoString* argument as a string (null stays null).</summary>
        public static string Str(IntPtr monoString)
        {
            if (monoString == IntPtr.Zero)
                return null;
            return Marshal.PtrToStringUni(mono_string_chars(monoString), mono_string_length(monoString));
        }

        /// <summary>A new MonoString* to return from a call (null stays null).</summary>
        public static IntPtr NewString(string s)
        {
            return s == null ? IntPtr.Zero : mono_string_new_wrapper(s);
        }

        /// <summary>A new MonoArray* of a blittable element type, filled with the values.</summary>
        public static IntPtr NewArray<T>(T[] values) where T : struct
        {
            IntPtr array = mono_array_new(mono_domain_get(), mono_class_from_mono_type(typeof(T).TypeHandle.Value), (UIntPtr)values.Length);
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < values.Length; ++i)
                Marshal.StructureToPtr(values[i], mono_array_addr_with_size(array, size, (UIntPtr)i), false);
            return array;
        }

        /// <summary>A new MonoArray* of strings.</summary>
        public static IntPtr NewStringArray(string[] values)
        {
            IntPtr array = mono_array_new(mono_domain_get(), mono_class_from_mono_type(typeof(string).TypeHandle.Value), (UIntPtr)values.Length);
            for (int i = 0; i < values.Length; ++i)
                mono_gc_wbarrier_set_arrayref(array, mono_array_addr_with_size(array, IntPtr.Size, (UIntPtr)i), NewString(values[i]));
            return array;
        }
    }
}
