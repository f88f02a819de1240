/*
 * Exception type that marks a rejected catalog file; CryptCatalogInfo throws it from its
 * constructor with a resource message, and the protected constructor restores it during
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.ExceptionHandler
{
    [Serializable]
    public class CatalogFileValidationException : Exception
    {
        public CatalogFileValidationException(string message)
            : base(message)
        {
        }

        protected CatalogFileValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
