/*
 * Declares the P/Invoke entry points into the native BankID server library, all using the Cdecl
 * calling convention and all returning an Int32 status code. Session handles pass through them as
 * plain integers: BID_OpenSession or BID_HSMOpenSession writes a handle through its ref parameter,
 * and later calls take that handle by value until BID_CloseSession receives it. Results produced
 * by the library come back through ref parameters as raw IntPtr values rather than managed
 * strings, so callers must marshal them themselves. The class is internal and holds no state of
 * its own.
 */
using System;
using System.Runtime.InteropServices;

namespace galneLin.SecurityServer.Providers.BankID
{
    static class BankIDCServerNativeMethods
    {
        /// <summary>
        /// Bare file name with no path, so the loader finds the library through the normal DLL
        /// search when a declared method is first called; if it cannot be found, that call throws
        /// DllNotFoundException.
        /// </summary>
        const string BIDSERVERLOCATION = "BIDCSERVER.dll";

        #region Initialize/Finalize methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_Initialize();

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_Finalize();

        #endregion

        #region Session management methods

        /// <summary>
        /// String arguments use the default ANSI marshalling of DllImport, so characters outside
        /// the system code page do not pass through unchanged. Because session is passed by ref, it
        /// must be assigned before the call, and the value the library writes comes back in it.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_OpenSession(ref Int32 session, String keyspecifier, String passwordstring, String configspecifier, String webaddress, String tagcache, String trustedstore, String grantedpolicies, String proxyserver, String proxyport);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_CloseSession( Int32 session );

        #endregion
        
        #region HSM methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_HSMInitialize(String pkcs11driver);

        /// <summary>
        /// Takes the same ten arguments as BID_OpenSession in the same order, plus a trailing
        /// pkcs11password, so argument positions line up between the two variants.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_HSMOpenSession(ref Int32 session, String keyspecifier, String passwordstring, String configspecifier, String webaddress, String tagcache, String trustedstore, String grantedpolicies, String proxyserver, String proxyport, String pkcs11password);

        #endregion

        #region InfoItem methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_SetInfoItem(Int32 session, String key, String value);

        /// <summary>
        /// The value comes back as an IntPtr rather than a string, which leaves the caller to
        /// convert it to a managed string and to release any native buffer.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GetInfoItem(Int32 session, String key, ref IntPtr value);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_RemoveInfoItems(Int32 session);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_DecryptTransactionData(Int32 session, String key, String transactionData, ref IntPtr decrypted );

        #endregion

        #region Transaction methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_InitTransaction(Int32 session, String key, String data, String authData, String operation, String sid, ref IntPtr response);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_VerifyTransactionRequest(Int32 session, String key, String data, String authData, String operation, String sid);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_VerifyTransactionResponse(Int32 session, ref IntPtr response);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GetOwnCertStatus(Int32 session, ref IntPtr ocsp );

        #endregion

        #region SDO methods

        /// <summary>
        /// The created object is handed back as an opaque IntPtr. BID_SDOToXML, BID_SDOAddData and
        /// BID_SDOSeal take that same pointer by value, and BID_SDOFree accepts it.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_CreateSDO(Int32 session, ref IntPtr sdo, String data, String dataType, String dataDescription, String clientpkcs7, String serverpkcs7, String clientocspresponse, String serverocspresponse);
        
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_SDOToXML(Int32 session, IntPtr sdo, ref IntPtr sdoxml);

        /// <summary>
        /// Works in the opposite direction from BID_SDOToXML: XML goes in as a string and an SDO
        /// pointer comes back through sdo.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_XMLToSDO(Int32 session, String sdoxml, ref IntPtr sdo);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_SDOFree(IntPtr sdo);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_SDOAddData(Int32 session, IntPtr sdo, String data);

        #endregion

        #region Mobile BankID methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_RequestMobileAction(Int32 session, ref IntPtr transactionReference);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GenerateMerchantReference(Int32 session, ref IntPtr merchantReference);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_PushSms(Int32 session, String transactionReference, String text);

        /// <summary>
        /// Unlike the other pointer outputs, this one also reports a length through resultlen, so
        /// the result buffer can be read by its reported size.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_PrepareTextForMobile(Int32 session, String text, ref IntPtr result, ref Int32 resultlen);

        #endregion

        #region Utility methods

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GetTag(Int32 session, ref IntPtr applettag);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GetPKCS7Info(Int32 session, String pkcs7, Int32 item, ref IntPtr info);

        /// <summary>
        /// Takes a pointer by value, matching the IntPtr outputs of the other entry points; SDO
        /// pointers have their own BID_SDOFree.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_Free(IntPtr input);

        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_GetRecentError(Int32 session, ref IntPtr response );

        #endregion

        /// <summary>
        /// Declared outside the regions. Here int is the same 32-bit type as the Int32 used
        /// elsewhere, so the session parameter matches the other session-taking calls.
        /// </summary>
        [DllImport(BIDSERVERLOCATION, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 BID_SDOSeal(int session, IntPtr sdo, String ocsp, String data);
    }
}
