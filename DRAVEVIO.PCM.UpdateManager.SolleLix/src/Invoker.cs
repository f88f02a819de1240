/*
 * Builds delegate types at run time in a private in-memory assembly and wraps DynamicMethod
 * objects so delegates can be made from them later. GetDelegateType turns a signature into a text
 * key with ConstructKey and keeps one emitted delegate type per key in a table, so each signature
 * is emitted once. CreateDelegate emits a small holder class that stores a DynamicMethod and a
 * delegate type, and returns an instance of it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;


internal sealed class Invoker
{
	/// <summary>
	/// Run-only dynamic module that holds every emitted type; it cannot be saved to disk.
	/// </summary>
	private ModuleBuilder module;
	/// <summary>
	/// Maps a ConstructKey string to its emitted delegate Type.
	/// </summary>
	private Hashtable signatureToDelegate;
	public Module contextModule;
	
	public Invoker()
	{
		String name = Guid.NewGuid().ToString();
		AssemblyName assemblyName;

		signatureToDelegate = new Hashtable();

		assemblyName = new AssemblyName(name);
		assemblyName.Version = new Version(1, 0, 0, 0);

		Type[] typeParams = new Type[]{typeof(AssemblyName), typeof(AssemblyBuilderAccess)};
		// Looks first for the static AssemblyBuilder method and falls back to the AppDomain
		// instance method; with a static method, Invoke ignores the AppDomain target passed below.
		MethodInfo m = typeof( AssemblyBuilder ).GetMethod( "DefineDynamicAssembly", typeParams );

		if( m == null )
			m = typeof( AppDomain ).GetMethod( "DefineDynamicAssembly", typeParams );

		AssemblyBuilder assemblyBuilder = (AssemblyBuilder)m.Invoke( AppDomain.CurrentDomain, new Object[]{assemblyName, AssemblyBuilderAccess.Run});

		module = assemblyBuilder.DefineDynamicModule(name);
		contextModule = module.Assembly.GetModules()[0];
	}


	internal Type GetDelegateType(DynamicCall call, Signature signature)
	{
		// The key is computed once and kept on the call, so later lookups for the same call skip
		// building the string.
		if (call.DelegateKey == null)
			call.DelegateKey = Invoker.ConstructKey(signature.ReturnType, signature.ParameterTypes);

		// Hashtable returns null for a missing key, which sends control to the emit branch.
		Type type = (Type)signatureToDelegate[call.DelegateKey];

		if (type != null)
		{
			return type;
		}
		else
		{
			type = CreateDelegateType(call.DelegateKey, signature.ReturnType, signature.ParameterTypes);
			signatureToDelegate[call.DelegateKey] = type;
			return type;
		}
	}


	internal Object CreateDelegate(DynamicMethod dm, Type delegateType)
	{
		String name = Guid.NewGuid().ToString();

		TypeBuilder tb = this.module.DefineType(name, 
			TypeAttributes.Sealed | TypeAttributes.Public | TypeAttributes.AutoClass, 
			typeof(Object));

		Type functionType = typeof(System.Reflection.Emit.DynamicMethod);
		Type type = typeof(Type);

		// Field names are taken from the first eight characters of the type's GUID name.
		FieldBuilder fb1 = tb.DefineField(name.Substring(0,4), 
			functionType, 
			FieldAttributes.Private);

		FieldBuilder fb2 = tb.DefineField(name.Substring(4,4), 
			type, 
			FieldAttributes.Private);
		
		Type[] types = new Type[]{typeof(System.Reflection.Emit.DynamicMethod), typeof(System.Type)};
		// FamANDAssem (2) OR Family (4) is 6, the Public access value, which lets
		// Activator.CreateInstance reach this constructor.
		ConstructorBuilder cb = tb.DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, CallingConventions.Standard, types);
		ConstructorInfo baseCtor = typeof(Object).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[0], null);

		ILGenerator cg = cb.GetILGenerator();
		cg.Emit(OpCodes.Ldarg_0);
		cg.Emit(OpCodes.Call, baseCtor);
		cg.Emit(OpCodes.Ldarg_0);
		cg.Emit(OpCodes.Ldarg_1);
		cg.Emit(OpCodes.Stfld, fb1);
		cg.Emit(OpCodes.Ldarg_0);
		cg.Emit(OpCodes.Ldarg_2);
		cg.Emit(OpCodes.Stfld, fb2);
		cg.Emit(OpCodes.Ret);

		MethodInfo targetFunction = typeof(DynamicMethod).GetMethod(
			"CreateDelegate", 
			BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic,
			null,
			new Type[]{typeof(Type), typeof(Object)},
			null);

		MethodAttributes targetMethodAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig;
		// The emitted method takes a target object and returns dm.CreateDelegate(storedType,
		// target), so callers look it up by dm.Name through reflection.
		MethodBuilder invokeMethodBuilder = tb.DefineMethod(dm.Name, targetMethodAttributes, typeof(Delegate), new Type[]{typeof(Object)});

		cg = invokeMethodBuilder.GetILGenerator();
		cg.Emit(OpCodes.Ldarg_0);
		cg.Emit(OpCodes.Ldfld, fb1);
		cg.Emit(OpCodes.Ldarg_0);
		cg.Emit(OpCodes.Ldfld, fb2);
		cg.Emit(OpCodes.Ldarg_1);
		cg.Emit(OpCodes.Callvirt, targetFunction);
		cg.Emit(OpCodes.Ret);

		return Activator.CreateInstance(tb.CreateType(), new Object[]{dm, delegateType});
	}


	private Type CreateDelegateType(String key, Type returnType, Type[] paramTypes)
	{
		TypeBuilder tb = module.DefineType(key,
			TypeAttributes.Sealed | TypeAttributes.Public | TypeAttributes.AutoClass,
			typeof(MulticastDelegate));

		// CodeTypeMask has the value 3, the same as Runtime, so the runtime supplies the
		// constructor and Invoke bodies, as a delegate type requires.
		MethodImplAttributes implFlags = MethodImplAttributes.CodeTypeMask;

		ConstructorBuilder ctor = tb.DefineConstructor(
			MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.FamANDAssem | MethodAttributes.RTSpecialName, 
			CallingConventions.Standard,
			new Type[]{ typeof(Object), typeof(IntPtr)});
		ctor.SetImplementationFlags(implFlags);

		// VtableLayoutMask equals NewSlot, so Invoke is public, virtual and gets a new slot.
		MethodBuilder invokeMethodBuilder = tb.DefineMethod("Invoke", 
			MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask, 
			returnType,
			paramTypes);
		invokeMethodBuilder.SetImplementationFlags(implFlags);

		Type dynDelegate = tb.CreateType();

		return dynDelegate;
	}


	internal static String ConstructKey(Type returnType, Type[] parameterTypes)
	{
		Type[] pt;
		int i;
				
		// parameterTypes must not be null. For example, a null return type with no parameters
		// gives "@".
		if (parameterTypes.Length == 0)
			if (returnType == null)
				return "@";
			else
				return returnType.FullName + "@";

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		if (returnType != null)
			builder.Append(returnType.FullName);
		builder.Append("@");

		pt = parameterTypes;
		
		for(i=0; i<pt.Length; i++)
		{
			builder.Append(pt[i].FullName);
		}

		return builder.ToString();
	}
}
