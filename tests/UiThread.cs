using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalviRio.ZalveRex.Tests
{
  /// <summary>
  /// The panel's UI thread for the tests: posted work runs one at a time, in order, on the test
  /// thread while it waits. One context serves every test, since the discovery workers are static.
  /// </summary>
  public sealed class UiThread : SynchronizationContext
  {
    private static readonly UiThread Context = new UiThread();
    private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    private static int nextPort = 19100;

    public override void Post(SendOrPostCallback d, object state)
    {
      queue.Add(() => d(state));
    }

    public static void Enter()
    {
      SetSynchronizationContext(Context);
    }

    /// <summary>
    /// Runs posted work until the condition holds; fails after the time limit.
    /// </summary>
    public static void WaitFor(Func<bool> condition, int seconds = 20)
    {
      DateTime end = DateTime.Now.AddSeconds(seconds);
      while (!condition())
      {
        Action work;
        TimeSpan left = end - DateTime.Now;
        if (left <= TimeSpan.Zero)
          Assert.Fail("Timed out waiting for a condition");
        if (Context.queue.TryTake(out work, left))
          work();
      }
    }

    /// <summary>
    /// A port of its own for each stand-in a test starts.
    /// </summary>
    public static int NewPort()
    {
      return Interlocked.Increment(ref nextPort);
    }

    public static string[] DeviceState()
    {
      return File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt"));
    }
  }
}
