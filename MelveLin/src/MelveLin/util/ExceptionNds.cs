/*
 * Defines an exception type that carries only a message string, passed to Exception.
 */
using System;

namespace MelveLin.util
{
    public class ExceptionNds : Exception
    {
        public ExceptionNds(string s) : base(s)
        {
        }
    }
}
