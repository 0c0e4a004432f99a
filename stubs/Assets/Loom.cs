// Stands in for the thread helper: worker threads for background work, and queues that the main thread runs in Loom's Update.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    public int maxThreadQueue = 8;          // Most worker actions in flight; later ones wait their turn.
    public static bool terminate = false;   // Set when the application quits; workers stop taking actions.

    const int lowPriorityPerFrame = 4;
    static Loom current;
    static Thread mainThread;
    static int running;
    static readonly Queue<Action> pending = new Queue<Action>();
    static readonly object mainLock = new object();
    static List<Action> mainQueue = new List<Action>();
    static readonly Queue<Action> lowQueue = new Queue<Action>();

    public static bool IsMainThread
    {
        get
        {
            if (mainThread == null)
            {
                mainThread = Thread.CurrentThread;
            }
            return Thread.CurrentThread == mainThread;
        }
    }

    // Created on first use from the main thread; a worker gets null until then.
    public static Loom Current
    {
        get
        {
            if (current == null && IsMainThread)
            {
                current = new GameObject("Loom").AddComponent<Loom>();
            }
            return current;
        }
    }

    void Awake()
    {
        current = this;
        mainThread = Thread.CurrentThread;
        if (terminate)
        {
            // A new run after a quit: let the last run's workers see terminate and finish first.
            SpinWait.SpinUntil(() => running == 0, 2000);
            lock (mainLock) { mainQueue.Clear(); }
            lock (lowQueue) { lowQueue.Clear(); }
            terminate = false;
        }
    }

    public static void RunAsync(Action a)
    {
        Loom loom = Current;
        int max = loom != null ? Math.Max(loom.maxThreadQueue, 1) : 8;
        lock (pending)
        {
            if (running >= max)
            {
                pending.Enqueue(a);
                return;
            }
            running++;
        }
        new Thread(() => Work(a)) { IsBackground = true, Name = "Loom worker" }.Start();
    }

    // A worker runs its action, then the waiting ones, while the application runs.
    static void Work(Action a)
    {
        while (a != null)
        {
            if (!terminate)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            lock (pending)
            {
                if (pending.Count > 0)
                {
                    a = pending.Dequeue();
                }
                else
                {
                    a = null;
                    running--;
                }
            }
        }
    }

    public static void QueueOnMainThread(Action a)
    {
        if (IsMainThread)
        {
            Loom unused = Current;
        }
        lock (mainLock) { mainQueue.Add(a); }
    }

    public static void RunLowPriority(Action a)
    {
        if (IsMainThread)
        {
            Loom unused = Current;
        }
        lock (lowQueue) { lowQueue.Enqueue(a); }
    }

    // Runs everything queued for the main thread so far, then a few low-priority actions.
    void Update()
    {
        mainThread = Thread.CurrentThread;
        List<Action> now;
        lock (mainLock)
        {
            now = mainQueue;
            mainQueue = new List<Action>();
        }
        foreach (Action a in now)
        {
            Run(a);
        }
        for (int i = 0; i < lowPriorityPerFrame; i++)
        {
            Action a;
            lock (lowQueue)
            {
                if (lowQueue.Count == 0)
                {
                    break;
                }
                a = lowQueue.Dequeue();
            }
            Run(a);
        }
    }

    static void Run(Action a)
    {
        try
        {
            a();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    void OnApplicationQuit()
    {
        terminate = true;
    }

    // The run is over when the Loom goes with its scene: its workers stop too.
    void OnDestroy()
    {
        if (ReferenceEquals(current, this))
        {
            terminate = true;
        }
    }
}
