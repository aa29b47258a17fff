/*
 * Exception type that adds only a serialization id constant to Exception.
 */
using System;

namespace javax.microedition.midlet
{
    public class MIDletStateChangeException : Exception
    {
        private const long serialVersionUID = 1L;
    }
}
