/*
 * Signals that a load completed after its source was reset; Message and ToString both return one
 * fixed sentence, and the constructor taking an exception keeps it as InnerException.
 */
using System;
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    
    public class IncrementalLoadingResetedException : Exception
    {
        public IncrementalLoadingResetedException() : base() {}

        public IncrementalLoadingResetedException(Exception inner)
            : base(string.Empty, inner)
        {
            
        }

        public override string Message
        {
            get
            {
                return ToString();
            }
        }

        public override string ToString()
        {
            return "Source has been reseted.";
        }
    }
}
