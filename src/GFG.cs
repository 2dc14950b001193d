using System;
using UnityEngine;

class GFG
{
    /// <summary>
    /// Returns the multiple of m nearest to n. On a tie it returns the upper one, e.g. n=14, m=4:
    /// lower 12, upper 16, so 16. Throws when m is 0.
    /// </summary>
    public static int closestNumber(int n, int m)
    {
        int quotient = n / m;
        int lower = m * quotient;
        // When n and m have opposite signs, the next multiple away from zero is m*(quotient-1);
        // e.g. n=-15, m=6 gives lower -12, upper -18.
        int upper = (n * m) > 0 ? (m * (quotient + 1)) : (m * (quotient - 1));

        if (Math.Abs(n - lower) < Math.Abs(n - upper))
            return lower;

        return upper;
    }



    /// <summary>
    /// Picks either neighbouring multiple at random instead of the nearest one.
    /// </summary>
    public static int closestNumber2(int n, int m)
    {
        int quotient = n / m;
        int lower = m * quotient;
        int upper = (n * m) > 0 ? (m * (quotient + 1)) : (m * (quotient - 1));

        if (UnityEngine.Random.Range(0, 2) == 0)
            return lower;

        return upper;
    }



    public static void Main()
    {
        int n = 13;
        int m = 4;
        Console.WriteLine(closestNumber(n, m));

        int negative = -15;
        m = 6;
        Console.WriteLine(closestNumber(negative, m));

        int zero = 0;
        m = 8;
        Console.WriteLine(closestNumber(zero, m));

        int value = 18;
        m = -7;
        Console.WriteLine(closestNumber(value, m));
    }
}
