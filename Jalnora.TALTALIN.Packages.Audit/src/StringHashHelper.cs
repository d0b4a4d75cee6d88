/*
 * Computes a 32-bit FNV-1a hash over a string's UTF-16 chars, reading the length and each char
 * through separate non-inlined helpers; two more helpers return fixed randomization flags.
 */
using System.Runtime.CompilerServices;

internal sealed class StringHashHelper
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static uint ComputeStringHash(string s)
    {
        uint h = 0;
        // A null string returns 0, while an empty one skips the loop and returns 2166136261.
        if (s != null)
        {
            h = unchecked(2166136261u);
            for (int i = 0; i < LengthEx(s); i++)
            {
                // Each char is XORed into the running hash, then the result is multiplied by the
                // FNV prime, wrapping modulo 2^32.
                h = unchecked((HashStringChar(s, i) ^ h) * 16777619u);
            }
        }
        return h;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static char HashStringChar(string s, int i)
    {
        return s[i];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int LengthEx(string s)
    {
        return s.Length;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsHashCodeRandomizationOn()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsHashCodeRandomizationOff()
    {
        return false;
    }
}
