/*
 * Exception subclass adding no members; its constructors pass any message and inner exception
 * unchanged to System.Exception.
 */
using System;

namespace Calnorex.BaiDuBCE
{
    public class BaiDuBosException : Exception
    {
        public BaiDuBosException() { }

        public BaiDuBosException(string message) : base(message) { }
        public BaiDuBosException(string message, System.Exception inner) : base(message, inner) { }
    }
}
