/*
 * Wraps a generic enumerator of string-keyed JsonData pairs so it can be walked through the
 * non-generic dictionary enumerator interfaces; every member reads from or forwards to the wrapped
 * enumerator, keeping its order.
 */
using System.Collections;
using System.Collections.Generic;


namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IEnumerator, IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


        /// <summary>
        /// Returns the current pair boxed as a DictionaryEntry rather than as the pair itself.
        /// </summary>
        public object Current {
            get { return Entry; }
        }

        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator (
                   IEnumerator<KeyValuePair<string, JsonData>>
                   enumerator)
        {
            // Held as given; Key, Value, Entry and Current all read whatever it currently points
            // at.
            list_enumerator = enumerator;
        }


        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            list_enumerator.Reset ();
        }
    }
}
