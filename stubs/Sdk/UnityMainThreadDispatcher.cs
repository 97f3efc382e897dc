// Stand-in for the UnityMainThreadDispatcher helper: work queued from any thread runs in its next Update on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static readonly object sync = new object();
    private static UnityMainThreadDispatcher instance;
    private readonly Queue<Action> queue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        lock (sync)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UnityMainThreadDispatcher>();
            }
            // Creates a dispatcher if none exists, where the common helper throws instead.
            if (instance == null)
            {
                var go = new GameObject("UnityMainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityMainThreadDispatcher>();
            }
            return instance;
        }
    }

    public void Enqueue(IEnumerator action)
    {
        Enqueue(() => StartCoroutine(action));
    }

    public void Enqueue(Action action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    private void Update()
    {
        Action[] due;
        lock (queue)
        {
            due = queue.ToArray();
            queue.Clear();
        }
        foreach (var action in due)
        {
            action();
        }
    }
}
