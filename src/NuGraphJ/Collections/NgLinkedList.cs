/*
 * A doubly linked list of NgLinkedListNode, with the meaning of System LinkedList: the nodes form
 * a circle through head, First is head and Last is head.prev. A removed node is invalidated and
 * can be added again, to this or another list; NgKeyedList moves nodes that way so its
 * value-to-node map stays valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {
	public class NgLinkedList<T> : IEnumerable<T> {
		internal NgLinkedListNode<T> head;
		private int count;

		public NgLinkedList() {
		}

		public int Count {
			get { return count; }
		}

		public NgLinkedListNode<T> First {
			get { return head; }
		}

		public NgLinkedListNode<T> Last {
			get { return head == null ? null : head.prev; }
		}

		public NgLinkedListNode<T> AddFirst(T value) {
			NgLinkedListNode<T> result = new NgLinkedListNode<T>(value);
			AddFirst(result);
			return result;
		}

		public void AddFirst(NgLinkedListNode<T> node) {
			ValidateNewNode(node);
			if (head == null) {
				InsertNodeToEmptyList(node);
			} else {
				InsertNodeBefore(head, node);
				head = node;
			}
		}

		public NgLinkedListNode<T> AddLast(T value) {
			NgLinkedListNode<T> result = new NgLinkedListNode<T>(value);
			AddLast(result);
			return result;
		}

		public void AddLast(NgLinkedListNode<T> node) {
			ValidateNewNode(node);
			if (head == null) {
				InsertNodeToEmptyList(node);
			} else {
				InsertNodeBefore(head, node);
			}
		}

		public NgLinkedListNode<T> AddAfter(NgLinkedListNode<T> node, T value) {
			NgLinkedListNode<T> result = new NgLinkedListNode<T>(value);
			AddAfter(node, result);
			return result;
		}

		public void AddAfter(NgLinkedListNode<T> node, NgLinkedListNode<T> newNode) {
			ValidateNode(node);
			ValidateNewNode(newNode);
			InsertNodeBefore(node.next, newNode);
		}

		public NgLinkedListNode<T> AddBefore(NgLinkedListNode<T> node, T value) {
			NgLinkedListNode<T> result = new NgLinkedListNode<T>(value);
			AddBefore(node, result);
			return result;
		}

		public void AddBefore(NgLinkedListNode<T> node, NgLinkedListNode<T> newNode) {
			ValidateNode(node);
			ValidateNewNode(newNode);
			InsertNodeBefore(node, newNode);
			if (node == head) {
				head = newNode;
			}
		}

		/// <summary>
		/// Unlinks the node, which must belong to this list, and invalidates it.
		/// </summary>
		public void RemoveNode(NgLinkedListNode<T> node) {
			ValidateNode(node);
			if (node.next == node) {
				head = null;
			} else {
				node.next.prev = node.prev;
				node.prev.next = node.next;
				if (head == node) {
					head = node.next;
				}
			}
			node.Invalidate();
			count--;
		}

		/// <summary>
		/// Throws InvalidOperationException when the list is empty.
		/// </summary>
		public void RemoveFirst() {
			if (head == null) {
				throw new InvalidOperationException("The list is empty.");
			}
			RemoveNode(head);
		}

		public void RemoveLast() {
			if (head == null) {
				throw new InvalidOperationException("The list is empty.");
			}
			RemoveNode(head.prev);
		}

		public void Clear() {
			NgLinkedListNode<T> current = head;
			while (current != null) {
				NgLinkedListNode<T> temp = current;
				current = current.Next;
				temp.Invalidate();
			}
			head = null;
			count = 0;
		}

		/// <summary>
		/// Reverses the order of the nodes in place; the nodes themselves are kept.
		/// </summary>
		public void Reverse() {
			if (head == null) {
				return;
			}
			NgLinkedListNode<T> node = head;
			do {
				NgLinkedListNode<T> temp = node.next;
				node.next = node.prev;
				node.prev = temp;
				node = temp;
			} while (node != head);
			head = head.next;
		}

		public void CopyTo(T[] array, int index) {
			NgLinkedListNode<T> node = head;
			if (node != null) {
				do {
					array[index++] = node.item;
					node = node.next;
				} while (node != head);
			}
		}

		public IEnumerator<T> GetEnumerator() {
			NgLinkedListNode<T> node = head;
			if (node != null) {
				do {
					yield return node.item;
					node = node.next;
				} while (node != null && node != head);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		private void InsertNodeBefore(NgLinkedListNode<T> node, NgLinkedListNode<T> newNode) {
			newNode.next = node;
			newNode.prev = node.prev;
			node.prev.next = newNode;
			node.prev = newNode;
			newNode.list = this;
			count++;
		}

		private void InsertNodeToEmptyList(NgLinkedListNode<T> newNode) {
			newNode.next = newNode;
			newNode.prev = newNode;
			newNode.list = this;
			head = newNode;
			count++;
		}

		private static void ValidateNewNode(NgLinkedListNode<T> node) {
			if (node.list != null) {
				throw new InvalidOperationException("The node already belongs to a list.");
			}
		}

		private void ValidateNode(NgLinkedListNode<T> node) {
			if (node.list != this) {
				throw new InvalidOperationException("The node does not belong to this list.");
			}
		}
	}
}
