using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;

namespace Norrano.EasyTune.GraphicsCard.Nvidia
{
    /// <summary>
    /// Binds a delegate type to a native export named at run time. Each call emits one static
    /// P/Invoke method, with the delegate's signature, into a dynamic assembly and returns a
    /// delegate over it. The library is bound by its full path when it sits beside this assembly,
    /// as the loader finds it on Windows whatever the working directory; else by its bare name.
    /// </summary>
    internal static class PInvokeDelegateFactory
    {
        #region Member Variables

        private const string                STR_ASSEMBLY_NAME           = "Norrano.EasyTune.GraphicsCard.PInvoke";

        private static readonly object      m_syncRoot                  = new object();
        private static ModuleBuilder        m_moduleBuilder;
        private static int                  m_typeCount;

        #endregion

        #region Public Method(s)

        /// <summary>
        /// Gives a delegate of type T bound to the export the attribute names: its library, entry
        /// point, calling convention, character set and PreserveSig. The MarshalAs attributes of
        /// the delegate's parameters and return value are kept on the emitted method.
        /// </summary>
        public static void CreateDelegate<T>(DllImportAttribute dllImport, out T pNewDelegate) where T : class
        {
            Type                        delegateType        = typeof(T);
            MethodInfo                  invokeMethod        = delegateType.GetMethod("Invoke");
            ParameterInfo[]             parameters          = invokeMethod.GetParameters();
            Type[]                      parameterTypes      = new Type[parameters.Length];
            string                      entryPoint          = dllImport.EntryPoint;
            TypeBuilder                 typeBuilder;
            MethodBuilder               methodBuilder;
            ParameterBuilder            parameterBuilder;
            CustomAttributeBuilder      marshalAs;
            Type                        createdType;
            string                      libraryPath         = Path.Combine(Path.GetDirectoryName(typeof(PInvokeDelegateFactory).Assembly.Location), dllImport.Value);

            for (int i = 0; i < parameters.Length; i++)
            {
                parameterTypes[i] = parameters[i].ParameterType;
            }

            lock (m_syncRoot)
            {
                if (m_moduleBuilder == null)
                {
                    AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(STR_ASSEMBLY_NAME), AssemblyBuilderAccess.Run);
                    m_moduleBuilder = assemblyBuilder.DefineDynamicModule(STR_ASSEMBLY_NAME);
                }

                // One type per binding keeps the method names free of clashes.
                typeBuilder = m_moduleBuilder.DefineType(string.Format("{0}_{1}", entryPoint, Interlocked.Increment(ref m_typeCount)),
                                                         TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Abstract);
            }

            methodBuilder = typeBuilder.DefinePInvokeMethod(entryPoint,
                                                            File.Exists(libraryPath) ? libraryPath : dllImport.Value,
                                                            entryPoint,
                                                            MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.PinvokeImpl | MethodAttributes.HideBySig,
                                                            CallingConventions.Standard,
                                                            invokeMethod.ReturnType,
                                                            parameterTypes,
                                                            dllImport.CallingConvention,
                                                            dllImport.CharSet);

            if (dllImport.PreserveSig)
            {
                methodBuilder.SetImplementationFlags(methodBuilder.GetMethodImplementationFlags() | MethodImplAttributes.PreserveSig);
            }

            // Mono drops the marshalling of a dynamic P/Invoke method's parameters, so there the
            // character set decides: a StringBuilder goes as LPStr, as the delegates ask.
            marshalAs = GetMarshalAs(invokeMethod.ReturnParameter);
            if (marshalAs != null)
            {
                methodBuilder.DefineParameter(0, ParameterAttributes.Retval, null).SetCustomAttribute(marshalAs);
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                parameterBuilder = methodBuilder.DefineParameter(i + 1, parameters[i].Attributes, parameters[i].Name);
                marshalAs = GetMarshalAs(parameters[i]);
                if (marshalAs != null)
                {
                    parameterBuilder.SetCustomAttribute(marshalAs);
                }
            }

            createdType = typeBuilder.CreateType();

            pNewDelegate = Delegate.CreateDelegate(delegateType, createdType.GetMethod(entryPoint)) as T;
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Gives a copy of the parameter's MarshalAs attribute, with the fields that differ from
        /// their defaults, or null when it has none.
        /// </summary>
        private static CustomAttributeBuilder GetMarshalAs(ParameterInfo sourceParameter)
        {
            object[]                attributes          = sourceParameter.GetCustomAttributes(typeof(MarshalAsAttribute), false);
            MarshalAsAttribute      marshalAs;
            FieldInfo[]             fields;
            var                     namedFields         = new System.Collections.Generic.List<FieldInfo>();
            var                     fieldValues         = new System.Collections.Generic.List<object>();

            if (attributes.Length == 0)
            {
                return null;
            }

            marshalAs = (MarshalAsAttribute)attributes[0];
            fields = typeof(MarshalAsAttribute).GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(marshalAs);
                if (value == null)
                {
                    continue;
                }

                if (field.FieldType.IsValueType && value.Equals(Activator.CreateInstance(field.FieldType)))
                {
                    continue;
                }

                namedFields.Add(field);
                fieldValues.Add(value);
            }

            return new CustomAttributeBuilder(typeof(MarshalAsAttribute).GetConstructor(new Type[] { typeof(UnmanagedType) }),
                                              new object[] { marshalAs.Value },
                                              namedFields.ToArray(),
                                              fieldValues.ToArray());
        }

        #endregion
    }
}
