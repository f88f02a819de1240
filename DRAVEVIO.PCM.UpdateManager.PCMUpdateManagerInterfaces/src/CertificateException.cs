/*
 * Exception that carries only a CertificateExceptionType saying why a certificate was not
 * accepted. The constructor passes no message or inner exception to the base Exception, so the
 * reason is read from ExceptionType.
 */
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    public class CertificateException : Exception
    {
        private readonly CertificateExceptionType m_exceptionType;

        public CertificateException(CertificateExceptionType cexType)
        {
            this.m_exceptionType = cexType;  
        }
        public CertificateExceptionType ExceptionType
        {
            get { return this.m_exceptionType; }
        }
    }

    /// <summary>
    /// Why a certificate was not accepted.
    /// </summary>
    public enum CertificateExceptionType
    {
        NotSigned,
        InvalidSignature,
        UntrustedSigner
    }
}
