#region Namespace
using System;
using System.Runtime.InteropServices;
#endregion

namespace System.Net.BITS
{
	/// <summary>
	/// The BITS manager COM class; <c>new BackgroundCopyManager()</c> connects to the BITS service
	/// and is cast to <see cref="IBackgroundCopyManager"/>. Where COM is absent the project builds
	/// the managed stand-in stubs/BITS/BackgroundCopyManager.cs in place of this file.
	/// </summary>
	[ComImport, Guid("4991D34B-80A1-4291-83B6-3328366B9097"), ClassInterface(ClassInterfaceType.None)]
	internal class BackgroundCopyManager
	{
	}
}
