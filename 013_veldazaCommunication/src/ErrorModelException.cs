using System;
using System.Collections.Generic;

namespace veldaza.Communication
{
    /// <summary>The failures of the last TerminalPool calls, handed to TerminalPool.ErrorChanged.</summary>
    public static class ErrorModelException
    {
        public static List<Exception> listException = new List<Exception>();
    }
}
