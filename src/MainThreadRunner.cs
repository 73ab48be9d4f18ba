using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the actions handed to it, from any thread, in the Update of a behaviour that Init puts in
/// the scene.
/// </summary>
public class MainThreadRunner : Singleton<MainThreadRunner>
{
    private readonly Queue<Action> m_actions = new Queue<Action>();

    public void Init()
    {
        new GameObject("MainThreadRunner").AddComponent<Runner>();
    }

    public void Run(Action action)
    {
        lock (m_actions)
        {
            m_actions.Enqueue(action);
        }
    }

    private void RunPending()
    {
        Action[] actions;
        lock (m_actions)
        {
            actions = m_actions.ToArray();
            m_actions.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }

    private class Runner : MonoBehaviour
    {
        void Update()
        {
            Instance.RunPending();
        }
    }
}
