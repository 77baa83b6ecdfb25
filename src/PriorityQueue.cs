/*
 * Binary min-heap: Peek and Dequeue give the item that sorts first by its own CompareTo (for the
 * pathfinding's TerrainPosition, the lowest h). Items equal by CompareTo come out in no set order.
 * It has one type parameter, so it never clashes with the two-parameter queue of the class library.
 */
using System;
using System.Collections.Generic;

namespace Core.System
{
	public class PriorityQueue<T> where T : IComparable
	{
		#region Fields
		/// <summary>
		/// The heap: items[0] is the first, and the children of i are 2i+1 and 2i+2.
		/// </summary>
		List<T> items;
		#endregion

		public PriorityQueue() {
			items = new List<T>();
		}

		#region Queue
		public int Count {
			get { return items.Count; }
		}

		public void Clear() {
			items.Clear();
		}

		/// <summary>
		/// Linear search by Equals (for TerrainPosition: same x, y and terrain).
		/// </summary>
		public bool Contains(T item) {
			return items.Contains(item);
		}

		public void Enqueue(T item) {
			items.Add(item);
			SiftUp(items.Count-1);
		}

		public T Peek() {
			return items[0];
		}

		public T Dequeue() {
			T first = items[0];
			int last = items.Count-1;
			items[0] = items[last];
			items.RemoveAt(last);
			if (items.Count>0) {
				SiftDown(0);
			}
			return first;
		}

		/// <summary>
		/// Puts the heap back in order, for when the items' priorities have changed since they were
		/// queued.
		/// </summary>
		public void Remake() {
			for (int i=items.Count/2-1; i>=0; i--) {
				SiftDown(i);
			}
		}
		#endregion

		#region Heap
		void SiftUp(int i) {
			while (i>0) {
				int parent=(i-1)/2;
				if (items[i].CompareTo(items[parent])>=0) {
					return;
				}
				Swap(i,parent);
				i=parent;
			}
		}

		void SiftDown(int i) {
			while (true) {
				int smallest=i;
				int left=2*i+1;
				int right=left+1;
				if (left<items.Count && items[left].CompareTo(items[smallest])<0) {
					smallest=left;
				}
				if (right<items.Count && items[right].CompareTo(items[smallest])<0) {
					smallest=right;
				}
				if (smallest==i) {
					return;
				}
				Swap(i,smallest);
				i=smallest;
			}
		}

		void Swap(int a, int b) {
			T aux=items[a];
			items[a]=items[b];
			items[b]=aux;
		}
		#endregion
	}
}
