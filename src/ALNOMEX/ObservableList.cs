/*
 * A List<T> whose mutating methods raise OnChanged with the list after the base operation
 * completes. These methods hide the List<T> members rather than override them, so notifications
 * fire only for calls made through an ObservableList<T> reference. Calls through List<T>, IList<T>
 * or ICollection<T> change the data without raising the event.
 */
using System;
using System.Collections.Generic;

namespace ALNOMEX
{
	   public class ObservableList<T> : List<T>
	   {
		  /// <summary>
		  /// Subscribers receive the list itself and must inspect it to learn what changed; no
		  /// index or item is passed.
		  /// </summary>
		  public event Action<ObservableList<T>> OnChanged;
		  void Raise_OnChanged ()
		  {
			 if (OnChanged != null)
				OnChanged (this);
		  }

		  new public void Add (T item)
		  {
			 base.Add (item);
			 // The event runs only after the base call succeeds; if that call throws, no event is
			 // raised.
			 Raise_OnChanged ();
		  }

		  new public void AddRange (IEnumerable<T> collection)
		  {
			 base.AddRange (collection);
			 Raise_OnChanged ();
		  }

		  new public void Insert (int index, T item)
		  {
			 base.Insert (index, item);
			 Raise_OnChanged ();
		  }

		  new public void InsertRange (int index, IEnumerable<T> collection)
		  {
			 base.InsertRange (index, collection);
			 Raise_OnChanged ();
		  }

		  new public void Reverse ()
		  {
			 base.Reverse ();
			 Raise_OnChanged ();
		  }

		  new public void Reverse (int index, int count)
		  {
			 base.Reverse (index, count);
			 Raise_OnChanged ();
		  }

		  new public void Sort ()
		  {
			 base.Sort ();
			 Raise_OnChanged ();
		  }

		  new public void Sort (IComparer<T> comparer)
		  {
			 base.Sort (comparer);
			 Raise_OnChanged ();
		  }

		  new public void Sort (Comparison<T> comparison)
		  {
			 base.Sort (comparison);
			 Raise_OnChanged ();
		  }

		  new public void Sort (int index, int count, IComparer<T> comparer)
		  {
			 base.Sort (index, count, comparer);
			 Raise_OnChanged ();
		  }

		  new public void Clear ()
		  {
			 base.Clear ();
			 Raise_OnChanged ();
		  }

		  new public void Remove (T item)
		  {
			 // The event fires even when the item was absent and nothing was removed; the result
			 // of List.Remove is discarded.
			 base.Remove (item);
			 Raise_OnChanged ();
		  }

		  /// <summary>
		  /// Returns the number of removed items, but raises OnChanged even when that number is
		  /// zero.
		  /// </summary>
		  new public int RemoveAll (Predicate<T> match)
		  {
			 int res = base.RemoveAll (match);
			 Raise_OnChanged ();
			 return res;
		  }

		  new public void RemoveAt (int index)
		  {
			 base.RemoveAt (index);
			 Raise_OnChanged ();
		  }

		  new public void RemoveRange (int index, int count)
		  {
			 base.RemoveRange (index, count);
			 Raise_OnChanged ();
		  }

		  /// <summary>
		  /// Only the setter notifies; reads through the indexer raise no event.
		  /// </summary>
		  new public T this [int index] {
			 get {
				return base [index];
			 }
			 set {
				base [index] = value;
				Raise_OnChanged ();
			 }
		  }	   
	   }
}
