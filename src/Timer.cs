/*
 * Times a block of code: the stopwatch starts in the constructor and Dispose logs the label with
 * the elapsed milliseconds, so it is used in a using block.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

internal class Timer : IDisposable
{
    private readonly string _text;
    private Stopwatch _stopwatch;

    public Timer(string text)
    {
        _text = text;

        _stopwatch = Stopwatch.StartNew();
    }

    public void Dispose()
    {
        _stopwatch.Stop();
        // ElapsedMilliseconds is a whole number, so the "0.00" format always prints ".00", and 12
        // ms shows as "12.00ms".
        Debug.Log($"Profiled {_text}: {_stopwatch.ElapsedMilliseconds:0.00}ms");
    }
}
