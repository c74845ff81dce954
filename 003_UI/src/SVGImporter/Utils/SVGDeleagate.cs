/*
 * Checks whether a given handler appears in a delegate's invocation list, with one overload each
 * for actions taking zero, one or two arguments and sharing the same body. Each returns false when
 * either argument is null, otherwise walks the invocation list and returns true at the first entry
 * equal to the handler.
 */
using UnityEngine;
using System;

namespace SVGImporter.Utils
{
    public static class SVGDeleagate
    {
        #region static methods
        public static bool IsRegistered(Delegate source, Action compare)
        {
            if (source == null || compare == null)
                return false;

            Delegate[] subscribers = source.GetInvocationList();

            if (subscribers == null || subscribers.Length == 0)
                return false;

            for (int i = 0; i < subscribers.Length; i++)
            {
                // Delegate equality compares target and method, so a separately created delegate
                // for the same method on the same object counts as registered, while a combined
                // handler of several methods matches no single entry.
                if (subscribers[i] == compare)
                    return true;
            }

            return false;
        }

        public static bool IsRegistered<T>(Delegate source, Action<T> compare)
        {
            if (source == null || compare == null)
                return false;

            Delegate[] subscribers = source.GetInvocationList();

            if (subscribers == null || subscribers.Length == 0)
                return false;

            for (int i = 0; i < subscribers.Length; i++)
            {
                if (subscribers[i] == compare)
                    return true;
            }

            return false;
        }

        public static bool IsRegistered<T1, T2>(Delegate source, Action<T1, T2> compare)
        {
            if (source == null || compare == null)
                return false;

            Delegate[] subscribers = source.GetInvocationList();

            if (subscribers == null || subscribers.Length == 0)
                return false;

            for (int i = 0; i < subscribers.Length; i++)
            {
                if (subscribers[i] == compare)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
