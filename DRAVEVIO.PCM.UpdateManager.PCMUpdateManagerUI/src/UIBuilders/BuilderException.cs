/*
 * Serializable exception for UI builder failures; UIBuilderFactory throws it for an unhandled
 * builder option, and it can wrap an inner exception.
 */
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders
{
    [Serializable]
    class BuilderException: ApplicationException
    {
        public BuilderException(string exceptionMessage) : base(exceptionMessage)
        {
            
        }

        public BuilderException (string exceptionMessage, Exception innerException) : base (exceptionMessage, innerException)
        {

        }
    }
}
