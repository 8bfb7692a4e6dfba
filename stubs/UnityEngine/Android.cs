// Stand-in for the Unity engine: the Android Java bridge, whose only Java side here is the payment activity.
using System;

namespace UnityEngine
{
    // The payment side's answer: false (unpaid) unless a test sets it.
    public static class AndroidPayment
    {
        public static bool AnswerPaid;
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        // "currentActivity" of com.unity3d.player.UnityPlayer is the payment activity.
        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("PaymentActivity");
            }
            return default(T);
        }

        // SetCallback(objectName, method) records the target; Pay(sku) answers on a later frame
        // with SendMessage(method, sku + ",1") when paid, sku + ",2" when not.
        public void Call(string methodName, params object[] args)
        {
            if (className != "PaymentActivity")
            {
                return;
            }
            if (methodName == "SetCallback" && args.Length == 2)
            {
                Engine.SetPayCallback((string)args[0], (string)args[1]);
            }
            else if (methodName == "Pay" && args.Length == 1)
            {
                Engine.Pay((string)args[0]);
            }
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
