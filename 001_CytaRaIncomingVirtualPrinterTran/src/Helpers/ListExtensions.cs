/*
 * Lazily splits a list into consecutive chunks of nSize; for example 5 items with size 2 give 2,
 * 2, 1.
 */
using System;
using System.Collections.Generic;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers
{
    public static class ListExtensions
    {
        public static IEnumerable<List<T>> Split<T>(this List<T> items, int nSize)
        {
            for (var i = 0; i < items.Count; i += nSize)
            {
                yield return items.GetRange(i, Math.Min(nSize, items.Count - i));
            }
        }
    }
}
