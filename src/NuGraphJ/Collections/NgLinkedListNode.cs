/*
 * A node of a circular doubly linked list that holds its item, its owning list and its two
 * neighbours.
 */
namespace i2.Notebook.NuGraphJ.Collections {
	public sealed class NgLinkedListNode<T> {
		internal NgLinkedList<T> list;
		internal NgLinkedListNode<T> next;
		internal NgLinkedListNode<T> prev;
		internal T item;
		
		public NgLinkedListNode(T value) {
			this.item = value;
		}
		
		internal NgLinkedListNode(NgLinkedList<T> list, T value) {
			this.list = list;
			this.item = value;
		}
		
		public NgLinkedList<T> List {
			get {
				return list;
			}
		}
		
		public NgLinkedListNode<T> Next {
			get {
				// The links wrap around, so a next that is the list's head means this is the last
				// node, and null is returned.
				if (next != null && next != list.head) {
					return next;
				}
				return null;
			}
		}
		
		public NgLinkedListNode<T> Previous {
			get {
				// The head's prev points round to the last node, so the head reports no previous
				// node.
				if (prev != null && this != list.head) {
					return prev;
				}
				return null;
			}
		}
		
		public T Value {
			get {
				return item;
			}
			set {
				item = value;
			}
		}
		
		/// <summary>
		/// Clears the owner and both links, so a detached node reports no list and null neighbours.
		/// </summary>
		internal void Invalidate() {
			this.list = null;
			this.next = null;
			this.prev = null;
		}
	}
}
