/*
 * Reads a Windows catalog file through Wintrust.dll and returns, for each member whose digest
 * algorithm OID matches SIG_OID, the digest bytes paired with every attribute string of that
 * member. GetCryptMembers opens the catalog and walks its members with CryptCATEnumerateMember. It
 * marshals each member into Cryptcatmember and its indirect data into SipIndirectData, copies the
 * digest, then walks that member's attributes and adds one CryptThumbPrintInfo per attribute. The
 * private wrappers skip the native call when a handle or member pointer is zero, and the handle is
 * closed on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.Utility
{
    public static class CryptCatalog
    {
        public const int INVALID_HANDLE_VALUE = -1;

        private const string SIG_OID = "2.16.840.1.101.3.4.2.1";

        [System.Runtime.InteropServices.DllImport("Wintrust.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CryptCATOpen(string filename, int fdwOpenFlags, IntPtr hProv, int dwPublicVersion, int dwEncodingType);

        [System.Runtime.InteropServices.DllImport("Wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATClose(IntPtr hCatalog);

        [System.Runtime.InteropServices.DllImport("Wintrust.dll", SetLastError = true)]
        private static extern IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr prevMember);

        [System.Runtime.InteropServices.DllImport("Wintrust.dll", SetLastError = true)]
        private static extern IntPtr CryptCATEnumerateAttr(IntPtr hCatalog, IntPtr pPrevMember, IntPtr pPrevAttr);

        /// <summary>
        /// Return the thumprint(SHA256) list of a given catalog file
        /// </summary>
        /// <param name="catalogFileName"></param>
        /// <returns>List[ThumprintData, FileName]</returns>
        public static System.Collections.Generic.ICollection<CryptThumbPrintInfo> GetCryptMembers(string catalogFileName)
        {
            IntPtr ptrSig = IntPtr.Zero;
            int sigLen = 0;

            List<CryptThumbPrintInfo> thumprintList = new List<CryptThumbPrintInfo>();

            // A null file name yields a zero handle, which passes the INVALID_HANDLE_VALUE test;
            // enumeration then stops at once and CloseCatalog skips it, so the result is an empty
            // list.
            IntPtr ctx = OpenCatalog(catalogFileName, 0, System.IntPtr.Zero, 0, 0);
            
            if (ctx != new IntPtr(INVALID_HANDLE_VALUE))
            {
                try
                {             
                    IntPtr member = IntPtr.Zero;
                    // Each call passes the previous member pointer and gets the next one; the
                    // first call passes zero, and a zero result ends the walk.
                    while ((member = EnumerateMember(ctx, member)) != IntPtr.Zero)
                    {
                        // extract the CryptCATMember from the buffer
                        var cryptCatMem = (Cryptcatmember)Marshal.PtrToStructure(
                        member, typeof(Cryptcatmember));

                        // extract the SIP_INDIRECT_DATA structure
                        var sipIndirectData = (SipIndirectData)Marshal.PtrToStructure(
                        cryptCatMem.pIndirectData, typeof(SipIndirectData));

                        // get the DigestAlgorithm
                        if (sipIndirectData.DigestAlgorithm.pszObjId == IntPtr.Zero)
                            continue;
                        // Members with no OID or a different one are skipped and add no entries.
                        if (SIG_OID != Marshal.PtrToStringAnsi(sipIndirectData.DigestAlgorithm.pszObjId))
                            continue;

                        // get the signature data
                        var size = sipIndirectData.Digest.cbData;

                        var signature = new byte[size];
                        ptrSig = sipIndirectData.Digest.pbData;
                        sigLen = sipIndirectData.Digest.cbData;


                        // Copies the digest byte by byte from native memory into a managed array,
                        // so the bytes stay valid after the catalog is closed.
                        for (var i = 0; i < sigLen; i++)
                        {
                            // byte to copy
                            var bValue = Marshal.ReadByte(ptrSig);

                            // copy
                            signature[i] = bValue;

                            // incr pointer
                            ptrSig = ptrSig + 1;
                        }

                        IntPtr itr = IntPtr.Zero;

                        // All attributes of one member share the same signature array, so a member
                        // with two attributes adds two entries holding one array, and a member
                        // with no attributes adds nothing.
                        while ((itr = EnumerateAttribute(ctx, member, itr)) != IntPtr.Zero)
                        {
                            var cryptCatAttr = (Cryptcatattribute)Marshal.PtrToStructure(
                            itr, typeof(Cryptcatattribute));

                            // get the wide string staring at the pbValue:
                            var attrVal = Marshal.PtrToStringUni(
                            cryptCatAttr.pbValue);

                            // The attribute value is read as a null-terminated UTF-16 string and
                            // becomes the entry's file name, which CryptCatalogInfo matches
                            // against Path.GetFileName of the checked file.
                            thumprintList.Add(new CryptThumbPrintInfo(attrVal, signature));
                        }
                    }
                }
                catch { CloseCatalog(ctx); throw; }

                // Closing after the try, not in a finally block, works because the catch closes
                // and rethrows on failure and this line closes on success, so each path closes
                // exactly once.
                CloseCatalog(ctx);
            }

            return thumprintList;
        }

        private static IntPtr OpenCatalog(string filename, int fdwOpenFlags, IntPtr hProv, int dwPublicVersion, int dwEncodingType)
        {
            IntPtr handle = IntPtr.Zero;
            if (filename != null)
            {
                handle = CryptCATOpen(filename, fdwOpenFlags, hProv, dwPublicVersion, dwEncodingType);
            }
            return handle;
        }

        private static void CloseCatalog(IntPtr hCatalog)
        {
            if (hCatalog != IntPtr.Zero)
            {
                CryptCATClose(hCatalog);
            }
        }

        private static IntPtr EnumerateMember(IntPtr hCatalog, IntPtr prevMember)
        {
            IntPtr member = IntPtr.Zero;
            if (hCatalog != IntPtr.Zero)
            {
                member = CryptCATEnumerateMember(hCatalog, prevMember);
            }
            return member;
        }

        private static IntPtr EnumerateAttribute(IntPtr hCatalog, IntPtr pPrevMember, IntPtr pPrevAttr)
        {
            IntPtr attribute = IntPtr.Zero;
            if (hCatalog != IntPtr.Zero)
            {
                if (pPrevMember != IntPtr.Zero)
                {
                    attribute = CryptCATEnumerateAttr(hCatalog, pPrevMember, pPrevAttr);
                }
            }
            return attribute;
        }
    }
}
