/*
 * Delegate signature taking two strings followed by two 32-bit integers.
 */
using System;

namespace CaldeRia.Utility
{
    public delegate void ThreadCallbackHandler(String S, String s, Int32 I, Int32 i);
}
