/*
 * Runs work on Unity's main thread. Other threads add it to a static queue, which Update drains
 * under a lock each frame. An Action called on the main thread runs immediately; otherwise it is
 * wrapped in a coroutine started during a later Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class UnityMainThreadDispatcher : Singleton<UnityMainThreadDispatcher>
{
    private Thread mainThreadObject;

    void Start() {
        this.mainThreadObject = Thread.CurrentThread;
    }
    public void Update()
    {
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                _executionQueue.Dequeue().Invoke();
            }
        }
    }
    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() => {
                StartCoroutine(action);
            });
        }
    }
    public void Enqueue(Action action) {
        // mainThreadObject stays null until Start, so earlier calls are queued even on the main
        // thread.
        if (Thread.CurrentThread == this.mainThreadObject) {
            action.Invoke();
        } else {
            this.Enqueue(ActionWrapper(action));
        }
    }
    IEnumerator ActionWrapper(Action a) {
        a.Invoke();
        yield return null;
    }

    private static readonly Queue<Action> _executionQueue = new Queue<Action>();

    public static bool Exists() {
        return Instance != null;
    }
}
