// Stand-in for Steamworks.NET (namespace Steamworks): callback registration. A registered handler
// receives every record of its type that the stand-in sends; a Callback that is no longer
// referenced stops receiving them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        private static readonly List<WeakReference<Callback<T>>> registered = new List<WeakReference<Callback<T>>>();

        private readonly Action<T> handler;

        private Callback(Action<T> handler)
        {
            this.handler = handler;
        }

        public static Callback<T> Create(Action<T> func)
        {
            Callback<T> callback = new Callback<T>(func);
            lock (registered)
            {
                registered.Add(new WeakReference<Callback<T>>(callback));
            }
            return callback;
        }

        /// <summary>Hands the record to every live handler of this type.</summary>
        internal static void Dispatch(T record)
        {
            List<Callback<T>> live = new List<Callback<T>>();
            lock (registered)
            {
                for (int i = registered.Count - 1; i >= 0; i--)
                {
                    if (registered[i].TryGetTarget(out Callback<T> callback))
                    {
                        live.Add(callback);
                    }
                    else
                    {
                        registered.RemoveAt(i);
                    }
                }
            }
            for (int i = live.Count - 1; i >= 0; i--)
            {
                live[i].handler?.Invoke(record);
            }
        }
    }
}
