/*
 * Runs delayed one-shot callbacks from a single scene component. Static AddCoroutine and
 * RemoveCoroutine go to the instance set in Awake, and Update counts each pending entry down by
 * Time.deltaTime and calls it once. Entries live in a list and are reused after they fire or are
 * removed, so the list never shrinks. Calls made while no instance exists are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomerCoroutine : MonoBehaviour
{
    private static CustomerCoroutine instance;
    private List<CoroutineData> coroutines;
    private int index = 0;
    private int count = 0;

    public static void AddCoroutine(Action<object> method, float time)
    {
        AddCoroutine(method, time, null);
    }

    public static void AddCoroutine(Action<object> method, float time, object param)
    {
        if (instance != null)
        {
            instance.Add(method, time, param);
        }
    }

    public static void RemoveCoroutine(Action<object> method)
    {
        if (instance != null)
        {
            instance.Remove(method);
        }
    }

    /// <summary>
    /// 添加协程任务
    /// </summary>
    private void Add(Action<object> method, float time, object param)
    {
        if (method == null)
        {
            return;
        }
        // A zero or negative delay runs the callback right away, inside this call.
        if (time <= 0)
        {
            method(param);
            return;
        }
        for (int i = 0, len = coroutines.Count; i < len; i++)
        {
            if (coroutines[i].Obsolete)
            {
                coroutines[i].Obsolete = false;
                coroutines[i].Delay = time;
                coroutines[i].Function = method;
                coroutines[i].Param = param;
                return;
            }
        }
        coroutines.Add(new CoroutineData() { Obsolete = false, Delay = time, Function = method, Param = param });
    }

    private void Remove(Action<object> method)
    {
        if (method == null)
        {
            return;
        }
        for (int i = 0, len = coroutines.Count; i < len; i++)
        {
            // Cancels every pending entry with an equal delegate, meaning the same method on the
            // same target.
            if (coroutines[i].Obsolete == false && coroutines[i].Function == method)
            {
                coroutines[i].Obsolete = true;
            }
        }
    }

    void Awake()
    {
        coroutines = new List<CoroutineData>();
        instance = this;
    }

    void Update()
    {
        // The count is read once, so entries appended by callbacks during this pass start counting
        // next frame. Delays shrink by scaled delta time, so a time scale of 0.3 makes them last
        // longer in real time.
        for (index = 0, count = coroutines.Count; index < count; index++)
        {
            if (coroutines[index].Obsolete)
            {
                continue;
            }
            coroutines[index].Delay -= Time.deltaTime;
            if (coroutines[index].Delay <= 0)
            {
                // Freed before the call, so a callback may schedule a new one into this slot.
                coroutines[index].Obsolete = true;
                if (coroutines[index].Function != null)
                {
                    coroutines[index].Function(coroutines[index].Param);
                }
            }
        }
    }

    class CoroutineData
    {
        public float Delay;
        public Action<object> Function;
        public object Param;
        public bool Obsolete;
    }
}
