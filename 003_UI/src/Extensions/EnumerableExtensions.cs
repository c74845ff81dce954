/*
 * Provides LINQ-style extension methods over IEnumerable<T> for summing, filtering, projecting,
 * searching and checking uniqueness. Where and Select are eager: they walk the whole source during
 * the call and return a new List, so later changes to the source are not reflected. Because the
 * names match System.Linq's, a file that imports both namespaces can get ambiguous calls.
 */
using System;
using System.Collections.Generic;

namespace Extensions
{
//  -------------------------------------------------------------------------
    public static class EnumerableExtensions
    {
    //  ---------------------------------------------------------------------
        public delegate bool Predicate<T>(T item);

    //  ---------------------------------------------------------------------
        public static double Sum<T>( this IEnumerable<T> list, Func<T, double> selector )
        {
            // Starting at 0.0 means an empty sequence sums to 0.
            var sum = 0.0;
            foreach ( var c in list )
            {
                sum += selector( c );
            }
            return sum;
        }

    //  ---------------------------------------------------------------------
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Predicate<T> pred)
        {
            var result = new List<T>(0);
            foreach (T item in source)
            {
                if (pred(item))
                {
                    result.Add(item);
                }
            }
            return result;
        } 

        public static List<T> ToList<T>(this IEnumerable<T> input)
        {
            // Copies the elements, so later changes to the result do not affect the source.
            return new List<T>(input);
        }

        public static IEnumerable<TResult> Select<TSource, TResult>(
            this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            var list = new List<TResult>();
            foreach (var value in source)
            {
                list.Add(selector(value));
            }

            return list;
        }

    //  ---------------------------------------------------------------------
        public static T FirstOrDefault<T>(this System.Collections.Generic.IEnumerable<T> source, Func<T, bool> selector)
        {
            // Stops at the first match; with no match it returns default(T), which for int is 0
            // and cannot be told apart from a matching 0.
            foreach( T s in source )
            {
                if( selector(s) )
                {
                    return s;
                }
            }
            return default(T);
        }

        public static T LastOrDefault<T>(this System.Collections.Generic.IEnumerable<T> source, Func<T, bool> selector)
        {
            // Scans the whole sequence and overwrites last on each match, so the final match wins:
            // for 1, 4, 6 with an even test it returns 6.
            T last = default(T);
            foreach( T s in source )
            {
                if( selector(s) )
                {
                    last = s;
                }
            }
            return last;
        }

        public static T FirstOrDefault<T>(this System.Collections.Generic.IEnumerable<T> source)
        {
            var enumerator = source.GetEnumerator();
            if( enumerator.MoveNext() )
            { 
                return enumerator.Current;
            }
            return default(T);
        }

        public static bool Any<T>(this System.Collections.Generic.IEnumerable<T> source, Func<T, bool> selector)
        {
            foreach( T s in source )
            {
                if( selector(s) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for an empty sequence.
        /// </summary>
        public static bool All<T>(this System.Collections.Generic.IEnumerable<T> source, Func<T, bool> selector)
        {
            foreach( T s in source )
            {
                if( !selector(s) )
                {
                    return false;
                }
            }
            return true;
        }
        
    //  ---------------------------------------------------------------------
        public static bool IsUnique<T, TCompare>(this System.Collections.Generic.IEnumerable<T> source, Func<T, TCompare> selector)
        {
            // HashSet.Add returns false for a key already present under TCompare's default
            // equality, so the scan stops at the first repeat: keys 1, 2, 1 give false at the
            // third item, and an empty sequence gives true.
            var hashset = new HashSet<TCompare>();
            foreach( var i in source )
            {
                if( !hashset.Add( selector(i) ) )
                {
                    return false;
                }
            }
            return true;
        }
    }
}
