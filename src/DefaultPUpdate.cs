using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one Update/FixedUpdate of the game: calls every registered object. The runner object makes
/// itself on the first Add and is kept across scenes; adding or removing during a pass is safe.
/// </summary>
public class DefaultPUpdate : MonoBehaviour
{
    private class Pass<T> where T : class
    {
        private readonly List<T> items = new List<T>();
        private bool running;
        private bool removed;

        public void Add(T item)
        {
            if (!items.Contains(item))
            {
                items.Add(item);
            }
        }

        public void Remove(T item)
        {
            int i = items.IndexOf(item);
            if (i < 0)
            {
                return;
            }

            // During a pass the slot is emptied and swept afterwards, so no object is skipped.
            if (running)
            {
                items[i] = null;
                removed = true;
            }
            else
            {
                items.RemoveAt(i);
            }
        }

        public void Run(Action<T> call)
        {
            running = true;
            try
            {
                // Objects added during the pass get their first call on the next one.
                int count = items.Count;
                for (int i = 0; i < count; i++)
                {
                    T item = items[i];
                    if (item != null)
                    {
                        call(item);
                    }
                }
            }
            finally
            {
                running = false;
                if (removed)
                {
                    items.RemoveAll(x => x == null);
                    removed = false;
                }
            }
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    private static DefaultPUpdate runner;
    private static readonly Pass<IPUpdate> constantPUpdates = new Pass<IPUpdate>();
    private static readonly Pass<IPUpdate> dynamicPUpdates = new Pass<IPUpdate>();
    private static readonly Pass<IPFixedUpdate> dynamicPFixedUpdates = new Pass<IPFixedUpdate>();

    /// <summary>
    /// The runner object, made when missing; also runs Utils' delayed calls.
    /// </summary>
    public static DefaultPUpdate Runner
    {
        get
        {
            if (runner == null)
            {
                var go = new GameObject("DefaultPUpdate");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<DefaultPUpdate>();
            }

            return runner;
        }
    }

    public static void AddConstantPUpdate(IPUpdate update)
    {
        if (Runner)
        {
            constantPUpdates.Add(update);
        }
    }

    public static void RemoveConstantPUpdate(IPUpdate update)
    {
        constantPUpdates.Remove(update);
    }

    public static void AddDynamicPUpdate(IPUpdate update)
    {
        if (Runner)
        {
            dynamicPUpdates.Add(update);
        }
    }

    public static void RemoveDynamicPUpdate(IPUpdate update)
    {
        dynamicPUpdates.Remove(update);
    }

    public static void AddDynamicPFixedUpdate(IPFixedUpdate update)
    {
        if (Runner)
        {
            dynamicPFixedUpdates.Add(update);
        }
    }

    public static void RemoveDynamicPFixedUpdate(IPFixedUpdate update)
    {
        dynamicPFixedUpdates.Remove(update);
    }

    private static void ClearAll()
    {
        constantPUpdates.Clear();
        dynamicPUpdates.Clear();
        dynamicPFixedUpdates.Clear();
    }

    protected void Update()
    {
        constantPUpdates.Run(x => x.PUpdate());
        dynamicPUpdates.Run(x => x.PUpdate());
    }

    protected void FixedUpdate()
    {
        dynamicPFixedUpdates.Run(x => x.PFixedUpdate());
    }

    protected void OnDestroy()
    {
        // The registrations go with the runner, so a fresh scene starts clean.
        if (ReferenceEquals(runner, this))
        {
            ClearAll();
            runner = null;
        }
    }
}
