/*
 * Reads a catalog file through wintrust.dll calls and turns its members into name and digest
 * pairs. GetCryptMembers opens the catalog and walks its members by passing each returned member
 * pointer back in as the previous one. It keeps only members whose digest algorithm matches
 * DEFAULT_ALG_ID, copies that digest into a managed array, and then walks the member's attributes
 * the same way. The private wrappers guard against a null file name and zero pointers, so a failed
 * open ends as an empty walk. The catalog handle is closed on both normal and exceptional exit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Holds all the sipvalid function from wintrust.dll.
    /// These methods are used to validate catalog and sig files.
    /// </summary>
    public static class CryptCatalog
    {
        #region CryptCatalog
        /// <summary>
        /// Sentinel compared against the open result; the null-name wrapper returns IntPtr.Zero
        /// instead, which is handled by the zero checks in the enumeration wrappers.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;
        [DllImport("Wintrust.dll", EntryPoint = "CryptCATOpen", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr NativeCryptCATOpen(string pwszFileName, int fdwOpenFlags, IntPtr hProv, int dwPublicVersion, int dwEncodingType);

        [DllImport("Wintrust.dll", EntryPoint = "CryptCATClose", SetLastError = true)]
        private static extern bool CryptCATClose(IntPtr hCatalog);

        /// <summary>
        /// The loop below starts enumeration with IntPtr.Zero as the previous member, passes each
        /// result back in, and stops when IntPtr.Zero comes back.
        /// </summary>
        [DllImport("Wintrust.dll", EntryPoint = "CryptCATEnumerateMember", SetLastError = true)]
        private static extern IntPtr NativeCryptCATEnumerateMember(
            [In] IntPtr hCatalog,
            [In] IntPtr pPrevMember
            );

        [DllImport("Wintrust.dll", EntryPoint = "CryptCATEnumerateAttr", SetLastError = true)]
        private static extern IntPtr NativeCryptCATEnumerateAttr(
            [In] IntPtr hCatalog,
            [In] IntPtr pCatMember,
            [In] IntPtr pPrevAttr);

        /// <summary>
        /// Object identifier string compared as ANSI text against each member's digest algorithm;
        /// members with any other algorithm are skipped and add no entries.
        /// </summary>
        private const string DEFAULT_ALG_ID = "2.16.840.1.101.3.4.2.1";

        /// <summary>
        /// Function first opens the catalog file using CryptCATOpen method and gets 
        /// the handle to the catalog file.
        /// Then uses CryptCATEnumerateMember method to enumerate the CTL members in the
        /// catalog file. For each CTL member, Digest & FileName are being read & are returned.
        /// </summary>
        /// <param name="catalogFileName">Complete path of catalog file</param>
        /// <returns>List of CryptThumbPrintInfo objects containing Thumbprint & FileName of 
        /// each of the enumerated members within the catalog file.</returns>
        public static ICollection<CryptThumbPrintInfo> GetCryptMembers(string catalogFileName)
        {
            IntPtr dataPointer = new IntPtr();
            int dataLength = 0;

            List<CryptThumbPrintInfo> thumbPrintInfoList = new List<CryptThumbPrintInfo>();
            // A null catalog name returns IntPtr.Zero without any native call; that value passes
            // the check below, but the enumeration wrappers then return nothing, so the result is
            // an empty list.
            IntPtr cryptCatHandle = CryptCATOpen(catalogFileName, 0,
                IntPtr.Zero, 0, 0);
            if (cryptCatHandle != (IntPtr)INVALID_HANDLE_VALUE)
                try
                {
                    IntPtr prevMember = IntPtr.Zero;
                    while ((prevMember = CryptCATEnumerateMember(cryptCatHandle, prevMember)) != IntPtr.Zero)
                    {
                        // Reads the member structure at the returned pointer, then follows its
                        // pIndirectData to read the indirect data holding the digest and its
                        // algorithm.
                        SipIndirectData indData =
                            (SipIndirectData)
                                Marshal.PtrToStructure(
                                    ((Cryptcatmember)
                                        Marshal.PtrToStructure(prevMember, typeof(Cryptcatmember)))
                                        .pIndirectData, typeof(SipIndirectData));

                        // The null check comes first so PtrToStringAnsi is never given a zero
                        // pointer.
                        if (indData.DigestAlgorithm.pszObjId != IntPtr.Zero &&
                            DEFAULT_ALG_ID == Marshal.PtrToStringAnsi(indData.DigestAlgorithm.pszObjId))
                        {
                            // Copies cbData bytes one at a time from native memory; for a 32-byte
                            // digest the loop reads offsets 0 through 31.
                            byte[] digestData = new byte[indData.Digest.cbData];
                            dataPointer = indData.Digest.pbData;
                            for (dataLength = 0; dataLength < indData.Digest.cbData; dataLength++)
                            {
                                digestData[dataLength] = Marshal.ReadByte(dataPointer);
                                dataPointer += 1;
                            }

                            IntPtr prevAttr = IntPtr.Zero;

                            // Every attribute of the member adds one entry carrying the same
                            // digestData array, so a member with two attributes yields two entries
                            // sharing one array, and a member with none yields nothing.
                            while ((prevAttr = CryptCATEnumerateAttr(cryptCatHandle, prevMember, prevAttr)) != IntPtr.Zero)
                            {
                                // The attribute's pbValue is read as a null-terminated UTF-16
                                // string and used as the entry's file name.
                                string name =
                                    Marshal.PtrToStringUni(
                                        ((Cryptcatattribute)
                                            Marshal.PtrToStructure(prevAttr, typeof(Cryptcatattribute)))
                                            .pbValue);
                                thumbPrintInfoList.Add(new CryptThumbPrintInfo(name, digestData));
                            }
                        }
                    }
                }
                catch
                {
                    // Closes the handle before rethrowing so it is not left open; the bare throw
                    // keeps the original stack trace.
                    CloseHandle(cryptCatHandle);
                    throw;
                }
            CloseHandle(cryptCatHandle);
            return thumbPrintInfoList;
        }

        private static IntPtr CryptCATOpen(string pwszFileName, int fdwOpenFlags, IntPtr hProv, int dwPublicVersion, int dwEncodingType)
        {
            IntPtr handle = IntPtr.Zero;
            if (pwszFileName != null)
                handle = NativeCryptCATOpen(pwszFileName, fdwOpenFlags, hProv, dwPublicVersion, dwEncodingType);

            return handle;
        }

        private static void CloseHandle(IntPtr handle)
        {
            // Zero handles come from the null-name path and are skipped.
            if (handle != IntPtr.Zero)
                CryptCATClose(handle);
        }

        private static IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr pPrevMember)
        {
            IntPtr member = IntPtr.Zero;
            // A zero catalog handle returns IntPtr.Zero at once, which the caller's loop treats as
            // the end of the members.
            if (hCatalog != IntPtr.Zero)
                member = NativeCryptCATEnumerateMember(hCatalog, pPrevMember);
            return member;
        }

        private static IntPtr CryptCATEnumerateAttr(IntPtr hCatalog, IntPtr pCatMember, IntPtr pPrevAttr)
        {
            IntPtr attr = IntPtr.Zero;
            // Either pointer being zero ends the attribute walk without a native call.
            if (hCatalog != IntPtr.Zero && pCatMember != IntPtr.Zero)
                attr = NativeCryptCATEnumerateAttr(hCatalog, pCatMember, pPrevAttr);
            return attr;
        }

        #endregion
    }
}
