/*
 * Adapts a generic enumerator of string and JsonData pairs to the non-generic
 * IDictionaryEnumerator. It keeps no state of its own, so MoveNext, Reset and every read go
 * straight to the wrapped enumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson {
	/// <summary>
	/// Implementation of IDictionaryEnumerator of KeyValuePair<string, JsonData>
	/// </summary>
	class OrderedDictionaryEnumerator : IDictionaryEnumerator {
		IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;

		public OrderedDictionaryEnumerator ( IEnumerator<KeyValuePair<string, JsonData>> enumerator ) {
			this.list_enumerator = enumerator;
		}

		/// <summary>
		/// Returns the pair as a boxed DictionaryEntry, built fresh from the wrapped enumerator's
		/// current pair on each read.
		/// </summary>
		public object Current => this.Entry;

		public DictionaryEntry Entry {
			get {
				var v = this.list_enumerator.Current;
				return new DictionaryEntry( v.Key, v.Value );
			}
		}

		public object Key => this.list_enumerator.Current.Key;

		public object Value => this.list_enumerator.Current.Value;

		public bool MoveNext () {
			return this.list_enumerator.MoveNext();
		}

		public void Reset () {
			this.list_enumerator.Reset();
		}
	}
}
